using UnityEngine;

public class MagnetEffectCamera : MonoBehaviour
{
	/// <summary>
	/// Runs after this camera renders, so GL lines draw after the scene. Skipped when no renderer
	/// exists.
	/// </summary>
	void OnPostRender()
	{
		if (MagnetEffectRenderer.instance)
		{
		
			MagnetEffectRenderer.instance.DrawGLLines();
		}
	}
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
