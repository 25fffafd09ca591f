/*
 * One debris piece. Burst gives it a random velocity and spin axis, and Update moves and spins it
 * every frame. Reset returns it to its Awake local position with no rotation.
 */
using UnityEngine;

public class SegmentDebrisBit : MonoBehaviour {

	public float Speed = 40f;
	public float SpinSpeed = 360f;

	private Vector3 _startPos;
	private Vector3 _velocity;
	private Vector3 _spinAxis = Vector3.up;

	void Awake()
	{
		_startPos = transform.localPosition;
	}

	public void Burst()
	{
		// Each axis takes a value in [−1, 1] times Speed, so the speed can reach Speed·√3. Before
		// the first Burst the velocity is zero.
		_velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * Speed;
		_spinAxis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
	}

	public void Reset()
	{
		transform.localPosition = _startPos;
		transform.localRotation = Quaternion.identity;
	}

	void Update()
	{
		transform.localPosition += _velocity * Time.deltaTime;
		transform.localRotation *= Quaternion.AngleAxis(SpinSpeed * Time.deltaTime, _spinAxis);
	}
}
