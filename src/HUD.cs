/*
 * Updates the in-run labels every frame from Game: score, distance, held pickup, shield and magnet
 * amounts, and an optional track difficulty line. UnlockShip sets the unlock text and restarts a
 * coroutine that blinks it for four seconds.
 */
using UnityEngine;
using System.Collections;

public class HUD : MonoBehaviour
{
    public UILabel ScoreLabel;
    public UILabel DistanceLabel;
    public UILabel InventoryLabel;
    public UILabel ShieldAmountLabel;
    public UILabel MagnetAmountLabel;
    public UILabel DebugTrackDifficultylabel;
    public UILabel ShipUnlockedLabel;

    public bool DebugInfo;

	// Use this for initialization
	void Start ()
    {
	
	}

    void OnEnable()
    {
        ShipUnlockedLabel.text = "";
    }

    private IEnumerator FlashUnLockMessage()
    {
        ShipUnlockedLabel.alpha = 0f;

        float lastst = 0f;
        float t = 0f;
        // The label is visible while sin(2πt) is positive, the first half of each second, and
        // Award plays on each rise from non-positive to positive, about four times in all; t
        // advances by Time.deltaTime after each frame.
        while (t < 4f)
        {

            float st = Mathf.Sin(t * Mathf.PI * 2f);

            if ((st > 0f) && (lastst <= 0f))
                MasterAudio.PlaySound("Award");

            if (st > 0f)
                ShipUnlockedLabel.alpha = 1f;
            else
                ShipUnlockedLabel.alpha = 0f;

            lastst = st;

            yield return null;

            t = t + Time.deltaTime;
        }

        ShipUnlockedLabel.alpha = 0f;
    }

    public void UnlockShip(GameConfig.eShipModel ship)
    {
        GameConfig.ShipData shipData = GameConfig.instance.GetShipData(ship);

        // GetShipData returns null for a ship with no entry, and reading Name here needs an entry.
        ShipUnlockedLabel.text = shipData.Name + " SHIP UNLOCKED!";

        // Stopping by name halts a flash already running, so a second unlock restarts the four
        // seconds instead of running two flashes on one label.
        StopCoroutine("FlashUnLockMessage");
        StartCoroutine("FlashUnLockMessage");
    }
    
	// Update is called once per frame
	void Update ()
    {
        ScoreLabel.text = "SCORE: " + Game.instance.GetScore();
        DistanceLabel.text = "" + Game.instance.GetDistanceMetres() + "m";

        if (Game.instance.GetInventory() == PickupManager.ePickupType.MINE)
            InventoryLabel.text = "Mine";
        else if (Game.instance.GetInventory() == PickupManager.ePickupType.MAGNET)
            InventoryLabel.text = "MAGNET";
        else if (Game.instance.GetInventory() == PickupManager.ePickupType.SHIELD)
            InventoryLabel.text = "SHIELD";
        else
            InventoryLabel.text = "";

        float shieldAmount = Game.instance.GetInventoryAmount(PickupManager.ePickupType.SHIELD);

        if (shieldAmount > 0f)
            ShieldAmountLabel.text = "SHIELD: " + (Mathf.FloorToInt(shieldAmount * 100f)) + "%";
        else
            ShieldAmountLabel.text = "";


        float magnetAmount = Game.instance.GetInventoryAmount(PickupManager.ePickupType.MAGNET);

        if (magnetAmount > 0f)
            MagnetAmountLabel.text = "MAGNET: " + (Mathf.FloorToInt(magnetAmount * 100f)) + "%";
        else
            MagnetAmountLabel.text = "";

        if (DebugInfo)
            DebugTrackDifficultylabel.text = "TRACK DIFFICULTY: <=" + Game.instance.GetTrackDifficulty();
        else
            DebugTrackDifficultylabel.text = "";
	}
}
