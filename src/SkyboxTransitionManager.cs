/*
 * Cycles through a list of six-sided skybox texture sets as distance grows, cross-fades between
 * them, and spins the skybox about its vertical axis. In a game scene, Update advances to the next
 * set, wrapping to 0, each time the distance passes SkyboxUpdateDistance beyond the last switch.
 * It then runs a coroutine that shows a separate transition skybox, whose materials blend the old
 * set into the new one through _Transition from 0 to 1, before returning to the normal skybox with
 * the new textures. In the main menu, it starts on a random set and angle. Restart returns the
 * angle, set index and distance marker to their starting values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkyboxTransitionManager : MonoBehaviour {

    [System.Serializable]
    public class SkyBoxTextures
    {
        public Texture Front;
        public Texture Back;
        public Texture Left;
        public Texture Right;
        public Texture Bottom;
        public Texture Top;
    }

    /// <summary>
    /// Random yaw offset applied only in the main menu.
    /// </summary>
    private float MainMenuTheta;
    public Material SkyboxMatFront;
    public Material SkyboxMatBack;
    public Material SkyboxMatLeft;
    public Material SkyboxMatRight;
    public Material SkyboxMatBottom;
    public Material SkyboxMatTop;
    public Material SkyboxTransitionMatFront;
    public Material SkyboxTransitioMatBack;
    public Material SkyboxTransitioMatLeft;
    public Material SkyboxTransitioMatRight;
    public Material SkyboxTransitioMatBottom;
    public Material SkyboxTransitioMatTop;

    /// <summary>
    /// Indexed directly by the current and previous set indices, so it needs at least one entry.
    /// </summary>
    public List<SkyBoxTextures> Skyboxes = new List<SkyBoxTextures>();

    /// <summary>
    /// Length of a cross-fade in scaled seconds.
    /// </summary>
    public float TransitionTime = 4f;
    private int MainMenuSkybox = 3;
    public float SkyboxStartTheta;
    public GameObject NormalSkybox;
    public GameObject TransitionSkybox;
    /// <summary>
    /// The rotation per frame is the track spin speed * deltaTime * SpeedScale, in degrees.
    /// </summary>
    public float SpeedScale = 0.01f;

    void Awake()
    {
        instance = this;
    }

    void setSkyboxTextures()
    {
    }

    /// <summary>
    /// Applies set 0 immediately and turns the skybox back to the start angle recorded in Start.
    /// </summary>
    public void Restart()
    {
        _theta = _startTheta;
        transform.localRotation = Quaternion.AngleAxis(_theta, Vector3.up);

        _currentSkybox = 0;
        _distanceOfLastTransition = 0f;
        SetSkybox(true);
    }

    float _theta = 0; 
    // Use this for initialization
    void Start () {
        if(MainMenu.instance)
        {
            MainMenuSkybox = Random.Range(0, Skyboxes.Count);
            MainMenuTheta = Random.Range(0f, 360f);
        }

        // Starts from the transform's own yaw, plus SkyboxStartTheta in a game scene.
        _theta = transform.localEulerAngles.y;
        if(Game.instance)
        {
            _theta += SkyboxStartTheta;
        }

        transform.localEulerAngles = new Vector3(0,_theta,0f);

        // Recorded before the main menu's random offset is added, so Restart does not reuse that
        // offset.
        _startTheta = _theta;

        if(MainMenu.instance)
        {
            _currentSkybox = MainMenuSkybox;

            _theta += MainMenuTheta;
            transform.localRotation = Quaternion.AngleAxis(_theta, Vector3.up);
        }
        else
        {
            _currentSkybox = 0;
        }


       
        _distanceOfLastTransition = 0f;
        SetSkybox(true);
    }

    public static SkyboxTransitionManager instance;

    private int _currentSkybox = 0;
    /// <summary>
    /// The outgoing set during a cross-fade.
    /// </summary>
    private int _lastSkybox = 0;
    private float _distanceOfLastTransition = 0f;
    private float _startTheta = 0;
    void EnableTransitionSkybox(bool enable)
    {
        NormalSkybox.SetActive(!enable);
        TransitionSkybox.SetActive(enable);
    }

    /// <summary>
    /// The outgoing set goes in mainTexture and the incoming set in _SecondTex on each of the six
    /// faces.
    /// </summary>
    void setTransitionTextures()
    {
        SkyboxTransitionMatFront.mainTexture = Skyboxes[_lastSkybox].Front;
        SkyboxTransitioMatBack.mainTexture = Skyboxes[_lastSkybox].Back;
        SkyboxTransitioMatLeft.mainTexture = Skyboxes[_lastSkybox].Left;
        SkyboxTransitioMatRight.mainTexture = Skyboxes[_lastSkybox].Right;
        SkyboxTransitioMatBottom.mainTexture = Skyboxes[_lastSkybox].Bottom;
        SkyboxTransitioMatTop.mainTexture = Skyboxes[_lastSkybox].Top;

        SkyboxTransitionMatFront.SetTexture("_SecondTex",Skyboxes[_currentSkybox].Front);
        SkyboxTransitioMatBack.SetTexture("_SecondTex", Skyboxes[_currentSkybox].Back);
        SkyboxTransitioMatLeft.SetTexture("_SecondTex", Skyboxes[_currentSkybox].Left);
        SkyboxTransitioMatRight.SetTexture("_SecondTex", Skyboxes[_currentSkybox].Right);
        SkyboxTransitioMatBottom.SetTexture("_SecondTex", Skyboxes[_currentSkybox].Bottom);
        SkyboxTransitioMatTop.SetTexture("_SecondTex", Skyboxes[_currentSkybox].Top);
    }

    /// <summary>
    /// val is elapsed / TransitionTime, so at 1 s of a 4 s transition it is 0.25. Time.deltaTime
    /// stops the fade while timeScale is 0. At the end, SetSkybox(true) loads the incoming set into
    /// the normal materials before switching back to them.
    /// </summary>
    IEnumerator RunTransitionSkybox()
    {
        setTransitionTextures();

        EnableTransitionSkybox(true);

        float t = 0f;
        while (t < TransitionTime)
        {
            float val = Mathf.Clamp01(t / TransitionTime);
            
            SkyboxTransitionMatFront.SetFloat("_Transition",val);
            SkyboxTransitioMatBack.SetFloat("_Transition", val);
            SkyboxTransitioMatLeft.SetFloat("_Transition", val);
            SkyboxTransitioMatRight.SetFloat("_Transition", val);
            SkyboxTransitioMatBottom.SetFloat("_Transition", val);
            SkyboxTransitioMatTop.SetFloat("_Transition", val);

            yield return null;

            t += Time.deltaTime;
        }

        EnableTransitionSkybox(false);
        SetSkybox(true);
    }

    /// <summary>
    /// true swaps the textures instantly on the normal skybox; false starts the cross-fade
    /// coroutine.
    /// </summary>
    void SetSkybox(bool now)
    {
        if(now)
        {
            EnableTransitionSkybox(false);

            SkyboxMatFront.mainTexture = Skyboxes[_currentSkybox].Front;
            SkyboxMatBack.mainTexture = Skyboxes[_currentSkybox].Back;
            SkyboxMatLeft.mainTexture = Skyboxes[_currentSkybox].Left;
            SkyboxMatRight.mainTexture = Skyboxes[_currentSkybox].Right;
            SkyboxMatBottom.mainTexture = Skyboxes[_currentSkybox].Bottom;
            SkyboxMatTop.mainTexture = Skyboxes[_currentSkybox].Top;
        }
        else
        {
            StartCoroutine("RunTransitionSkybox");
        }
    }

    // Update is called once per frame
    void Update () 
    {
        if (Game.instance)
        {
            float d = Game.instance.GetDistanceMetres();
            // With 300 m spacing and a marker at 0, the switch happens just past 300 m. The marker
            // moves to that distance, so the next switch comes more than 300 m later.
            if (d - _distanceOfLastTransition > Game.instance.SkyboxUpdateDistance)
            {
                _lastSkybox = _currentSkybox;
                _currentSkybox++;
                if (_currentSkybox >= Skyboxes.Count)
                {
                    _currentSkybox = 0;
                }

                _distanceOfLastTransition = d;

                SetSkybox(false);
            }


            // The sky stays still during the countdown and turns opposite to the track spin
            // otherwise.
            if(Game.instance.GameState != Game.eGameState.COUNTDOWN)
            {
                _theta -= TrackGenerator.instance.getSpinSpeed() * Time.deltaTime * SpeedScale;
                transform.localRotation = Quaternion.AngleAxis(_theta, Vector3.up);
            }
        }

        // The main menu spins the same way and needs a TrackGenerator instance to read the speed
        // from.
        if(MainMenu.instance)
        {
            _theta -= TrackGenerator.instance.getSpinSpeed() * Time.deltaTime * SpeedScale;
            transform.localRotation = Quaternion.AngleAxis(_theta, Vector3.up);
        }

           
    }
}
