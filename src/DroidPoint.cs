using UnityEngine;

public class DroidPoint : MonoBehaviour
{
/// <summary>
/// Set when a drone claims this point; TrySpawn clears it on every point.
/// </summary>
public bool Used;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
