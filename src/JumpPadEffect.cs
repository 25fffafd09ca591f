using UnityEngine;

public class JumpPadEffect : MonoBehaviour
{
public ParticleSystem PSystem;
public float ParticleScale = 1.0f;

	// Use this for initialization
	void Start ()
	{

		// Applied once at start. For example, 2 doubles the particle start size.
		PSystem.startSize *= ParticleScale;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
