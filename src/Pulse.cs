using UnityEngine;

public class Pulse : MonoBehaviour {

	public float GrowSize = 1.06f;
	private float Frequency = 4f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float growLerp = 1f;

		// f swings between 0 and 1 on unscaled time; with Frequency 4, that is two pulses per
		// second.
		float f = (Mathf.Sin (RealTime.time * Mathf.PI * Frequency) + 1) / 2f;

		transform.localScale = Vector3.Lerp (Vector3.one, new Vector3 (GrowSize, GrowSize, GrowSize), growLerp * f);

	}
}
