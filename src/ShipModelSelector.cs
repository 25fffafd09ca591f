/*
 * Activates only the model whose list index equals the selected eShipModel value, starting on
 * Awake from GameConfig.SelectedShip. It returns that model's Renderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipModelSelector : MonoBehaviour {

	// one model for each GameConfig.eShipModel, in its order
	public List<GameObject> Ships = new List<GameObject>();

	private GameConfig.eShipModel _selected;

	void Awake()
	{
		DoSelection(GameConfig.SelectedShip);
	}

	public void DoSelection(GameConfig.eShipModel ship)
	{
		_selected = ship;
		for (int i = 0; i < Ships.Count; i++)
		{
			Ships[i].SetActive(i == (int)ship);
		}
	}

	public Renderer GetShipRenderer()
	{
		return Ships[(int)_selected].GetComponent<Renderer>();
	}
}
