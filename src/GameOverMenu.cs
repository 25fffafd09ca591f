/*
 * Fills in the game-over screen when it is enabled: the last run's score, distance and orbs, the
 * stored records, and flags for any new records, which it saves through GameConfig. Restart and
 * Exit hand off to Game, and Update blinks the new-record labels.
 */
using UnityEngine;

public class GameOverMenu : MonoBehaviour
{
    public UILabel ScoreLatestLabel;
    public UILabel DistanceLatestLabel;
    public UILabel OrbsLatestLabel;

    public UILabel ScoreRecordLabel;
    public UILabel DistanceRecordLabel;
    public UILabel OrbsRecordLabel;

    public UILabel ScoreNewRecordLabel;
    public UILabel DistanceNewRecordLabel;
    public UILabel OrbsNewRecordLabel;

    public UILabel ShipUnlockMessage;

    private float _startTime = 0.0f;

	// Use this for initialization
	void Start ()
    {
	

	}
	
    public void Restart()
    {
        Game.instance.RestartGame();
    }

    public void Exit()
    {
        Game.instance.LoadMainMenu();
    }

    void OnEnable()
    {
        // Without a Game there is nothing to read, so the labels keep their previous text.
        if (Game.instance == null)
            return;

        int latestScore = Game.instance.GetScore();
        // Distance is truncated to whole metres before display and comparison, so 152.9 shows as
        // 152m.
        int latestDistance = (int)Game.instance.GetDistanceTravelled();
        int latestOrbs = Game.instance.GetOrbsCollected();

        ScoreLatestLabel.text = "" + latestScore;
        DistanceLatestLabel.text = "" + latestDistance + "m";
        OrbsLatestLabel.text = "" + latestOrbs;

        int recordScore = GameConfig.instance.GetRecord(GameConfig.eRecord.HIGH_SCORE);
        int recordDistance = GameConfig.instance.GetRecord(GameConfig.eRecord.LONGEST_RUN);
        int recordOrbs = GameConfig.instance.GetRecord(GameConfig.eRecord.MOST_ORBS);

        // Record labels are filled before the records are updated, so they show the old best: with
        // score 1200 against a record of 1000 the label shows 1000 and the new-record flag is
        // raised.
        ScoreRecordLabel.text = "" + recordScore;
        DistanceRecordLabel.text = "" + recordDistance + "m";
        OrbsRecordLabel.text = "" + recordOrbs;

        bool isNewRecordScore = false;
        bool isNewRecordDistance = false;
        bool isNewRecordOrbs = false;

        if (latestScore > recordScore)
        {
            isNewRecordScore = true;
            GameConfig.instance.SetRecord(GameConfig.eRecord.HIGH_SCORE, latestScore);
        }

        if (latestDistance > recordDistance)
        {
            isNewRecordDistance = true;
            GameConfig.instance.SetRecord(GameConfig.eRecord.LONGEST_RUN, latestDistance);
        }

        if (latestOrbs > recordOrbs)
        {
            isNewRecordOrbs = true;
            GameConfig.instance.SetRecord(GameConfig.eRecord.MOST_ORBS, latestOrbs);
        }

        ScoreNewRecordLabel.gameObject.SetActive(isNewRecordScore);
        DistanceNewRecordLabel.gameObject.SetActive(isNewRecordDistance);
        OrbsNewRecordLabel.gameObject.SetActive(isNewRecordOrbs);

        _startTime = Time.time;

        // ONYX is checked first, so when both checks are true only the ONYX message appears.
        if (Game.instance.GetShipUnlocked(GameConfig.eShipModel.ONYX))
        {
            ShipUnlockMessage.text = "ONYX SHIP UNLOCKED!";
        }
        else if (Game.instance.GetShipUnlocked(GameConfig.eShipModel.VIPER))
        {
            ShipUnlockMessage.text = "VIPER SHIP UNLOCKED!";
        }
        else
        {
            ShipUnlockMessage.text = "";
        }
    }

    void Update()
    {
        float t = Time.time - _startTime;

        // sin(2πt) is positive for the first half of each second after OnEnable, so the labels
        // blink once a second, visible for 0.5 s.
        float val = Mathf.Sin(t * Mathf.PI * 2f);

        if (val > 0f)
            ScoreNewRecordLabel.alpha = DistanceNewRecordLabel.alpha = OrbsNewRecordLabel.alpha = 1f;
        else
            ScoreNewRecordLabel.alpha = DistanceNewRecordLabel.alpha = OrbsNewRecordLabel.alpha = 0f;
    }
}
