/*
 * Gaze dwell timer. While it is enabled and a button is under gaze, real time adds up; when it
 * reaches DwellTime, that button is pressed and the count restarts. Losing the button or being
 * disabled also restarts the count.
 */
using UnityEngine;

public class LookTimer : MonoBehaviour {

	public static LookTimer instance;

	public float DwellTime = 1.5f;
	public bool Enable;
	public LookTimerButton ActiveButton;
	public float IconScale = 1f;

	private float _time;

	void Awake()
	{
		instance = this;
	}

	public void Reset()
	{
		_time = 0f;
	}

	// real time, so that it fills while the game is paused too
	void Update()
	{
		if (!Enable || ActiveButton == null)
		{
			Reset();
		}
		else
		{
			_time += RealTime.deltaTime;
			if (_time >= DwellTime)
			{
				Reset();
				ActiveButton.Press();
				Pointer.instance.LastButtonActiveTime = RealTime.time;
			}
		}
		// The object is the progress icon, scaled by the fill fraction: with DwellTime 1.5 and
		// IconScale 1, after 0.75 s it is at half size.
		transform.localScale = Vector3.one * (IconScale * _time / DwellTime);
	}
}
