using UnityEngine;

public class Pulse : MonoBehaviour {

	public float GrowSize = 1.06f;
	private float Frequency = 4f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float drip = 1f;

		float f = (Mathf.Sin (RealTime.time * Mathf.PI * Frequency) + 1) / 2f;

		Vector3 x = Vector3.Lerp (Vector3.one, new Vector3 (GrowSize, GrowSize, GrowSize), drip * f);
		transform.localScale = x;

	}
}
