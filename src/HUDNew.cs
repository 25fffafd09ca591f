/*
 * Drives the in-run HUD every frame from Game: padded score and distance, the energy bar, its
 * outlines and the turbo indicator. AwardLife and UnlockShip share one message coroutine that
 * blinks the message for four seconds and, after AwardLife, also blinks the life icon at index
 * lives minus one. Pause freezes time and hands the screen to InGameUIManager's pause menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDNew : MonoBehaviour
{
    public List<HUDLife> Lives = new List<HUDLife>();

    public List<UITexture> EnergyBarOutlines = new List<UITexture>();

    public float BarOutlinePulseFreq = 2f;
    public float BarOutlinePulseWidth = 1.5f;
    public UITexture BarTexture;
    public Color BarColour = Color.white;
    public Color BarColourFull = Color.white;

    public UILabel ScoreLabel;
    public UILabel DistanceLabel;
    public UILabel MessageLabel;
    public UILabel DebugInfo;
    
    public UIPanel TurboModeInd;

	// Use this for initialization
	void Start ()
    {
	}

    void OnEnable()
    {
        MessageLabel.text = "";
    }

    public void Pause()
    {
        // With timeScale at 0, Time.deltaTime stops, so a running message flash holds where it is
        // until play resumes.
        Time.timeScale = 0f;
        InGameUIManager.instance.SetMenu(InGameUIManager.eInGameUIMenu.PAUSE);
    }

    private bool _flashLife = false;

    private IEnumerator FlashMessage()
    {
        MessageLabel.alpha = 0f;

        float lastst = 0f;
        float t = 0f;
        while (t < 4f)
        {

            float st = Mathf.Sin(t * Mathf.PI * 2f);

            if ((st > 0f) && (lastst <= 0f))
                MasterAudio.PlaySound("Award");

            if (st > 0f)
                MessageLabel.alpha = 1f;
            else
                MessageLabel.alpha = 0f;


            // Lives[GetNumLives() - 1] needs at least one life and no more lives than icons in the
            // list.
            if (_flashLife)
                Lives[Game.instance.GetNumLives() - 1].SetFlashOff(st <= 0f);

            lastst = st;

            yield return null;

            t = t + Time.deltaTime;
        }

        MessageLabel.alpha = 0f;
        Lives[Game.instance.GetNumLives() - 1].SetFlashOff(false);

    }

    public void AwardLife()
    {
        foreach (HUDLife life in Lives)
            life.SetFlashOff(false);

        _flashLife = true;

        // Clearing every icon's flash first keeps an icon left dark by a cut-off flash from
        // staying dark.
        StopCoroutine("FlashMessage");
        MessageLabel.text = "LIFE AWARDED!";
        StartCoroutine("FlashMessage");
    }

    public void UnlockShip(GameConfig.eShipModel ship)
    {
        foreach (HUDLife life in Lives)
            life.SetFlashOff(false);

        _flashLife = false;

        StopCoroutine("FlashMessage");

        GameConfig.ShipData shipData = GameConfig.instance.GetShipData(ship);
        MessageLabel.text = shipData.Name + " SHIP UNLOCKED!";

        StartCoroutine("FlashMessage");
    }
    
	// Update is called once per frame
	void Update ()
    {
        float t = (Mathf.Sin(Time.time * Mathf.PI) + 1f) * 0.5f;
        // Score 1234 shows as 00001234; distance is zero-padded the same way only when stereo is
        // OFF.
        ScoreLabel.text = Game.instance.GetScore().ToString("00000000");

        if (GameConfig.instance.StereoMode == GameConfig.eStereoMode.OFF)
            DistanceLabel.text = "" + Game.instance.GetDistanceMetres().ToString("00000000") + "m";
        else
            DistanceLabel.text = "" + Game.instance.GetDistanceMetres() + "m";

        float barPos = 0f;

        if (Game.instance.IsTurboModeActive())
        {
            foreach (var barOutline in EnergyBarOutlines)
            {
                // Each outline's phase lags the previous by BarOutlinePulseWidth radians, so a
                // pulse runs along them; alpha works out to (1 - cos)/2, and at frequency 2 each
                // outline completes a cycle every second.
                float rads = (Mathf.PI * Time.time * BarOutlinePulseFreq) - barPos;
                rads = -rads;

                barOutline.alpha = 1f - ((Mathf.Cos(rads) + 1f) / 2f);

                barPos += BarOutlinePulseWidth;
            }

            BarTexture.color = new Color(BarColourFull.r, BarColourFull.g, BarColourFull.b, Game.instance.GetEnergy());

        }
        else
        {
            int ct = 0;
            foreach (var barOutline in EnergyBarOutlines)
            {
                if (ct > 0)
                    barOutline.alpha = 0f;


                ct++;
            }

            // Outside turbo only the first outline shows, so the list needs at least one entry.
            EnergyBarOutlines[0].alpha = 1f;

            BarTexture.color = new Color(BarColour.r, BarColour.g, BarColour.b, Game.instance.GetEnergy());
        }

        // cos(5t) is positive about half the time, so the indicator blinks with a period of about
        // 1.26 s.
        bool turboModeActivated = Game.instance.IsTurboModeActive() && (Mathf.Cos(Time.time * 5f) > 0f);

        if (turboModeActivated)
        {
            TurboModeInd.alpha = 1f;
        }
        else
        {
            TurboModeInd.alpha = 0f;
        }
	}
}
