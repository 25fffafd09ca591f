using UnityEngine;

/// <summary>
/// Tags an icon with a pickup type; InventoryIcon shows only the icon whose type matches the held
/// pickup.
/// </summary>
public class InventoryIconPickup : MonoBehaviour {

	public PickupManager.ePickupType PickupType = PickupManager.ePickupType.SHIELD;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
