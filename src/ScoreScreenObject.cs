/*
 * On Awake it adds itself to the list InGameUIContext shows or hides by context.
 */
using UnityEngine;

public class ScoreScreenObject : MonoBehaviour {

	public InGameUIContext.eID ContextID;

	void Awake()
	{
		InGameUIContext.Objects.Add(this);
	}
}
