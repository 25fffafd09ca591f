/*
 * Keeps the last-awoken instance in a static field and sets its fade widget's alpha.
 */
using UnityEngine;

public class FadeToBlackManager2D : MonoBehaviour {

	public static FadeToBlackManager2D instance;
	public UIWidget Fade;

	void Awake()
	{
		instance = this;
	}

	public void SetAlpha(float a)
	{
		Fade.alpha = a;
	}
}
