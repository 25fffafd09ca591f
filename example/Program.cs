// The start: builds the levels and runs the game, reading the player's commands from standard input.
// Options: --mode CARDBOARD|MONO, --prefs FILE, --seed N.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var mode = GameConfig.eStereoMode.CARDBOARD;
        string prefs = "playerprefs.txt";
        int seed = 1;
        // Options are read as name-value pairs. An unknown name is skipped together with its
        // value, and a final name with no value is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--mode") mode = Enum.Parse<GameConfig.eStereoMode>(args[i + 1], true);
            else if (args[i] == "--prefs") prefs = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
        }

        var host = new Host(mode, prefs, seed);
        for (string line; !host.Quit && (line = Console.ReadLine()) != null;)
        {
            try { Console.Write(host.Execute(line)); }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException) { Console.WriteLine("? " + e.Message); }
        }
        // Prefs are saved once, when reading stops normally.
        UnityEngine.PlayerPrefs.Save();
        return 0;
    }
}
