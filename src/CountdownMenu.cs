/*
 * Mirrors the game countdown in a label every frame: a positive count shows as its number, zero
 * shows "GO!", and a negative count clears the label, as OnEnable does.
 */
using UnityEngine;

public class CountdownMenu : MonoBehaviour
{
    public UILabel CountdownLabel;

	// Use this for initialization
	void Start ()
    {
	}

    void OnEnable()
    {
        CountdownLabel.text = "";
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (Game.instance.GetCountdown() >= 0)
        {
            if (Game.instance.GetCountdown() > 0)
                CountdownLabel.text = "" + Game.instance.GetCountdown();
            else
                CountdownLabel.text = "GO!";
        }
        else
            CountdownLabel.text = "";
	}
}
