// Stand-in for Dark Tonic's Master Audio plug-in: buses, the playlist and the volumes kept as
// state, and every sound played recorded in Played (the host prints them). No audio is heard.
using System.Collections.Generic;
using UnityEngine;

public class SoundGroupVariation
{
    public bool isPlaying = true;
    public float volume = 1f;
    public void Stop(bool stopEndDetection = false) => isPlaying = false;
    public void AdjustVolume(float newVolume) => volume = newVolume;
}

public class PlaySoundResult
{
    public SoundGroupVariation ActingVariation = new SoundGroupVariation();
}

public class MasterAudio
{
    public static readonly List<string> Played = new List<string>();
    public static readonly HashSet<string> MutedBuses = new HashSet<string>();
    public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();
    public static float MasterVolumeLevel = 1f;
    public static float PlaylistMasterVolume = 1f;
    public static float PlaylistVolume = 1f;
    public static string Playlist = "";

    public static PlaySoundResult PlaySound(string sType)
    {
        Played.Add(sType);
        return new PlaySoundResult();
    }

    public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) => PlaySound(sType);
    public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) => PlaySound(sType);
    public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans) => PlaySound(sType);

    public static void MuteBus(string busName) => MutedBuses.Add(busName);
    public static void UnmuteBus(string busName) => MutedBuses.Remove(busName);
    /// <summary>
    /// fadeTime is ignored and the volume is set at once, where Master Audio fades the bus over
    /// that time.
    /// </summary>
    public static void FadeBusToVolume(string busName, float newVolume, float fadeTime) => BusVolumes[busName] = newVolume;
    public static void SetAllBusVolume(float newVolume)
    {
        foreach (var bus in new List<string>(BusVolumes.Keys)) BusVolumes[bus] = newVolume;
    }
    public static void StartPlaylist(string playlistName) => Playlist = playlistName;
    /// <summary>
    /// fadeTime is ignored here too, where Master Audio fades the playlist gradually.
    /// </summary>
    public static void FadePlaylistToVolume(float targetVolume, float fadeTime) => PlaylistVolume = targetVolume;
}
