/*
 * Keeps the game's settings and saved records in one object that survives scene loads and is
 * reached through the static instance. Awake reads volumes, the selected ship and the three
 * records from PlayerPrefs and pushes the volumes into MasterAudio. SetRecord and SetDCEnabled
 * write values back and save at once. StereoMode folds the two force flags over Mode, and Update
 * feeds the result to the Cardboard SDK every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameConfig : MonoBehaviour
{
    public enum eStereoMode
    {
        OFF,
        GEARVR,
        CARDBOARD,
        MONO,
        DEMO
    }

    public enum eRecord
    {
        HIGH_SCORE,
        LONGEST_RUN,
        MOST_ORBS
    }

    public enum eShipModel
    {
        HOUND,
        VIPER,
        ONYX,
        NONE
    }

    [System.Serializable]
    public class ShipData
    {
        public string Name;
        public eShipModel ShipID;
        public int ScoreUnlock;

        public float SpeedScale = 1.0f;
        public float SteerSpeedScale = 1.0f;
        public float PickupDurationScale = 1.0f;
    }

    public bool ForceEnableGearVR = false;
    public bool ForceEnableCardboard = false;

    public eStereoMode Mode = eStereoMode.OFF;

    public static bool DefaultDCEnabled = true;
    public static int CardboardResolutionWidth = 1440;
    public static int CardboardResolutionHeight = 810;

    public static GameConfig.eShipModel SelectedShip = GameConfig.eShipModel.HOUND;

    public static float MasterVolume = 1.0f;
    public static float MusicVolume = 1.0f;
    public static float SFXVolume = 1.0f;


    public List<ShipData> Ships = new List<ShipData>();



    public static GameConfig instance = null;


    private int _mostOrbs = 0;
    private int _highestScore = 0;
    private int _longestRun = 0;

    /// <summary>
    /// GearVR forcing is checked before Cardboard forcing, so with both flags set the mode is
    /// GEARVR; while either flag is set the getter ignores Mode, though the setter still stores
    /// into it.
    /// </summary>
    public eStereoMode StereoMode
    {
        get
        {
            if (ForceEnableGearVR)
                return eStereoMode.GEARVR;

            if (ForceEnableCardboard)
                return eStereoMode.CARDBOARD;

            return Mode;
        }
        set
        {
            Mode = value;
        }
    }

    public bool IsGamePadUsed()
    {
        return false;
    }

    public static bool IsDCEnabled()
    {
        // The flag is stored as an int; the default turns DefaultDCEnabled into 1 or 0, and any
        // stored value above 0 reads as enabled.
        return PlayerPrefs.GetInt("DCENABLED", System.Convert.ToInt32(GameConfig.DefaultDCEnabled)) > 0;
    }

    public static void SetDCEnabled(bool enabled)
    {
        // Applies the setting to the SDK right away, then persists it so IsDCEnabled returns it on
        // later runs.
        Cardboard.SDK.nativeDistortionCorrection = enabled;

        PlayerPrefs.SetInt("DCENABLED", System.Convert.ToInt32(enabled));
        PlayerPrefs.Save();
    }

    public ShipData GetCurrentShipData()
    {
        return GetShipData(SelectedShip);
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching ShipID, or null when none
    /// matches; callers that read fields of the result need a matching entry.
    /// </summary>
    public ShipData GetShipData(eShipModel ID)
    {
        foreach (ShipData shipData in Ships)
        {
            if (ID == shipData.ShipID)
            {
                return shipData;
            }
        }

        return null;
    }

    public int GetRecord(eRecord record)
    {
        switch (record)
        {
            case eRecord.HIGH_SCORE:
                {
                    return _highestScore;
                }
            case eRecord.LONGEST_RUN:
                {
                    return _longestRun;
                }
            case eRecord.MOST_ORBS:
                {
                    return _mostOrbs;
                }
        }

        return 0;
    }

    /// <summary>
    /// Overwrites the record without comparing, leaving the is-it-higher check to callers such as
    /// GameOverMenu; every call saves PlayerPrefs immediately.
    /// </summary>
    public void SetRecord(eRecord record, int val)
    {
        switch (record)
        {
            case eRecord.HIGH_SCORE:
                {
                    _highestScore = val;
                    PlayerPrefs.SetInt("HighestScore", val);
                    break;
                }
            case eRecord.LONGEST_RUN:
                {
                    _longestRun = val;
                    PlayerPrefs.SetInt("LongestRun", val);
                    break;
                }
            case eRecord.MOST_ORBS:
                {
                    _mostOrbs = val;
                    PlayerPrefs.SetInt("MostOrbs", val);
                    break;
                }
        }

        PlayerPrefs.Save();
    }

    private void Awake()
    {
        instance = this;

        DontDestroyOnLoad(gameObject);

        MasterVolume = PlayerPrefs.GetFloat("MasterVolume", 1.0f);
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
        SFXVolume = PlayerPrefs.GetFloat("SFXVolume", 1.0f);

        // The stored int is cast straight to the enum; with no saved value it is 0, which is
        // HOUND.
        SelectedShip = (eShipModel)PlayerPrefs.GetInt("SelectedShip", 0);

        _mostOrbs = PlayerPrefs.GetInt("MostOrbs", 0);
        _highestScore = PlayerPrefs.GetInt("HighestScore", 0);
        _longestRun = PlayerPrefs.GetInt("LongestRun", 0);
        
        MasterAudio.MasterVolumeLevel = MasterVolume;
        // Music volume is scaled by master volume, so master 0.8 and music 0.5 give a playlist
        // volume of 0.4.
        MasterAudio.PlaylistMasterVolume = MasterVolume * MusicVolume;
        MasterAudio.SetAllBusVolume(SFXVolume);
    }

    // Use this for initialization
	void Start ()
    {
	}

    // Update is called once per frame
    void Update()
    {
        // VR mode and the settings button are on only in CARDBOARD mode, re-evaluated every frame
        // so flag changes apply on the next frame.
        Cardboard.SDK.VRModeEnabled = (StereoMode == eStereoMode.CARDBOARD);
        Cardboard.SDK.EnableSettingsButton = (StereoMode == eStereoMode.CARDBOARD);
    }
}
