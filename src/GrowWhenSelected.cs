/*
 * Pulses the object's scale between 1 and GrowSize while UICamera has it selected, restarting the
 * pulse phase on each selection; at Frequency 3 the sine repeats every 2/3 s, and an unselected
 * object sits at scale 1.
 */
using UnityEngine;

public class GrowWhenSelected : MonoBehaviour
{
    public float GrowSize = 1.06f;
    private float Frequency = 3f;
    private bool _selected = false;
    private float _startTime = 0.0f;

    void OnSelect(bool selected)
    {
        _selected = selected;

        if (selected)
            _startTime = RealTime.time;
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        float growLerp = 0f;

        if (UICamera.selectedObject == gameObject)
            growLerp = 1f;

        float lerp = (Mathf.Sin((RealTime.time - _startTime) * Mathf.PI * Frequency) + 1f) / 2f;
        Vector3 dst = Vector3.Lerp(Vector3.one, new Vector3(GrowSize, GrowSize, GrowSize), growLerp * lerp);

        transform.localScale = dst;
	}
}
