/*
 * Fills the three record labels each time the records screen is enabled, reading the values from
 * GameConfig.
 */
using UnityEngine;

public class MainMenuRecords : MonoBehaviour {
	
	public UILabel HighScoreLabel;
	public UILabel LongestRunLabel;
	public UILabel MostOrbsLabel;
		
	void Start () {
	}
	
	void OnEnable()
	{
        // Without a GameConfig instance the labels keep whatever text they already had.
        if(GameConfig.instance == null)
        {
            return;
        }
		var highscore = GameConfig.instance.GetRecord(GameConfig.eRecord.HIGH_SCORE);
		var longestrun = GameConfig.instance.GetRecord(GameConfig.eRecord.LONGEST_RUN);
		var mostorbs = GameConfig.instance.GetRecord(GameConfig.eRecord.MOST_ORBS);
		
		HighScoreLabel.text = "" + highscore;
		LongestRunLabel.text = "" + longestrun + "m";
		MostOrbsLabel.text = "" + mostorbs;
		
		// These overrides run after formatting, so a longest run of 0 shows NOT SET rather than
		// 0m.
		if(highscore <= 0)
		{
			HighScoreLabel.text = "NOT SET";
		}
		if(longestrun <= 0)
		{
			LongestRunLabel.text = "NOT SET";
		}
		if(mostorbs <= 0)
		{
			MostOrbsLabel.text = "NOT SET";
		}
	}
	
	void Update () {
	}
}
