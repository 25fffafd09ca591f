/*
 * Turns gaze enter and leave into UICamera selection of the button and an OnSelect message to it.
 * A call that repeats the current state does nothing, so each change is sent only once.
 */
using UnityEngine;

public class LookTimerCollisionItem : MonoBehaviour {

	public LookTimerButton Button;

	private bool _over;

	public void IsOver(bool over)
	{
		if (over == _over)
		{
			return;
		}
		_over = over;
		if (over)
		{
			UICamera.selectedObject = Button.gameObject;
		}
		else if (UICamera.selectedObject == Button.gameObject)
		{
			UICamera.selectedObject = null;
		}
		Button.gameObject.SendMessage("OnSelect", over, SendMessageOptions.DontRequireReceiver);
	}
}
