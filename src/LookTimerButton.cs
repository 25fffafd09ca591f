/*
 * Press sends FunctionName as a message to Target, which calls that method on Target's components.
 */
using UnityEngine;

public class LookTimerButton : MonoBehaviour {

	public Transform ProgressPosition;
	public float ProgressScale = 1f;
	public bool Inactive;
	public GameObject Target;
	public string FunctionName;

	public void Press()
	{
		Target.SendMessage(FunctionName);
	}
}
