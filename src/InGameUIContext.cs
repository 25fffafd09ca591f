using UnityEngine;
using System.Collections.Generic;

public class InGameUIContext {

	public enum eID
	{
		NONE,
		SCORES
	}

	public static List<ScoreScreenObject> Objects = new List<ScoreScreenObject>();

	// the objects of that context are shown, the others hidden
	public static void ShowContext(eID id)
	{
		Objects.RemoveAll(o => o == null);
		foreach (ScoreScreenObject o in Objects)
		{
			o.gameObject.SetActive(o.ContextID == id);
		}
	}
}
