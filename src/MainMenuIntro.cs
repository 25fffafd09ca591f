/*
 * Plays a two-image intro on this object's panel and then hands over to the main menu. OnEnable
 * starts the RunIntro coroutine by name. RunIntro shows Intro1 and hides the track generator,
 * holds, fades Intro1 out and Intro2 in, holds again, then fades the whole panel before
 * re-enabling the track generator and switching to MAIN. A key press in Update stops RunIntro and
 * starts StopIntro, which only fades the panel and does the same handover.
 */
using UnityEngine;
using System.Collections;

public class MainMenuIntro : MonoBehaviour {
	public UITexture Intro1;
	public UITexture Intro2;
	
	private UIPanel _panel;
	
	public float InitialHoldTime = 4.0f;
    public float HoldTime = 2.0f;

    /// <summary>
    /// Setting alpha to zero also deactivates the texture's game object, and any positive alpha
    /// reactivates it.
    /// </summary>
    void setTextureAlpha(UITexture tex, float alpha)
    {
        tex.alpha = alpha;
        tex.gameObject.SetActive(alpha > 0.0f);
    }

    IEnumerator StopIntro()
    {
        const float fadeTime = 0.5f;

        // The fade advances by frame time over half a second, so the last frame leaves the panel
        // alpha slightly above zero.
        for (var t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            var alpha = t / fadeTime;
            _panel.alpha = 1.0f - alpha;
            yield return null;
        }
        MainMenuUIManager.instance.SetMenu(MainMenuUIManager.eID.MAIN);
        TrackGenerator.instance.gameObject.SetActive(true);
    }

	IEnumerator RunIntro()
    {
        const float fadeTime = 0.5f;

        setTextureAlpha(Intro1, 1.0f);
        setTextureAlpha(Intro2, 0.0f);
        // The track generator is disabled only after one frame has passed.
        yield return null;
        TrackGenerator.instance.gameObject.SetActive(false);

        for (var t = 0.0f; t < InitialHoldTime; t += Time.deltaTime)
        {
            yield return null;
        }

        for (var t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            // Alpha is elapsed time over fadeTime, so t = 0.25 gives 0.5.
            var alpha = t / fadeTime;
            setTextureAlpha(Intro1, 1.0f - alpha);
            yield return null;
        }

        for (var t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            var alpha = t / fadeTime;
            setTextureAlpha(Intro2, alpha);
            yield return null;
        }

        for (var t = 0.0f; t < HoldTime; t += Time.deltaTime)
        {
            yield return null;
        }

        for (var t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            var alpha = t / fadeTime;
            _panel.alpha = 1.0f - alpha;
            yield return null;
        }

        TrackGenerator.instance.gameObject.SetActive(true);
        MainMenuUIManager.instance.SetMenu(MainMenuUIManager.eID.MAIN);
    }

	void Awake()
	{
		_panel = GetComponent<UIPanel>();
	}
	
	void OnEnable()
	{		
		_panel = GetComponent<UIPanel>();
        // Starting by string name is what lets Update stop this coroutine with
        // StopCoroutine("RunIntro").
        StartCoroutine("RunIntro");
    }
	
	void Start () {
	}
	
	void Update () {
		if(Input.anyKeyDown)
        {
            StopCoroutine("RunIntro");
            StartCoroutine("StopIntro");
        }
	}
}
