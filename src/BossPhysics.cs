/*
 * Places the boss behind the ship on the track cylinder and switches its laser on and off on
 * timers. laserOn and laserOff each schedule the other with Invoke, so Restart and DisableBoss
 * call CancelInvoke to end a running cycle. While active, Update smooths the boss's vertical
 * angle, places and turns it, aims the laser at the ship and kills the ship once hasCaughtShip
 * holds.
 */
using UnityEngine;

public class BossPhysics : MonoBehaviour {

	public static BossPhysics instance;

	public Transform Boss;
	public WSP_HighRezLaser Laser;
	public float Theta = 0f;
	public float AltOffset = 15f;
	public float LaneFollowTime = 0.5f;
	public float RoamDegrees = 10f;

	private bool _active;
	private bool _laserOn;
	private float _beta;
	private float _betaVel;

	void Awake()
	{
		instance = this;
	}

	public void Restart()
	{
		_active = true;
		Boss.gameObject.SetActive(true);
		// Drops any pending laserOn or laserOff first, or two switching cycles would run at once.
		CancelInvoke();
		laserOn();
	}

	public void DisableBoss()
	{
		_active = false;
		CancelInvoke();
		_laserOn = false;
		Laser.StopLaserFire();
		Boss.gameObject.SetActive(false);
	}

	public bool IsPassive()
	{
		// With no Game, as in the main menu, the boss always counts as passive.
		return Game.instance == null || Game.instance.GetTrackDifficulty() < Game.instance.BossPassiveUntilLevel;
	}

	public void setSpeedIncreaseByPlayerAccident()
	{
		if (Game.instance) Game.instance.incStep(Game.instance.FallDownLoss);
	}

	public void setSpeedIncreaseByPlayerSlowed()
	{
		if (Game.instance) Game.instance.incStep(Game.instance.HitSlowZoneLoss);
	}

	public void setSlowedByPlayerBoost()
	{
		if (Game.instance) Game.instance.decStep(Game.instance.HitSpeedBoostGain);
	}

	private void laserOn()
	{
		_laserOn = true;
		Laser.FireLaser();
		Invoke("laserOff", Game.instance ? Game.instance.BossLaserTimeOn : MainMenu.instance.BossLaserTimeOn);
	}

	private void laserOff()
	{
		_laserOn = false;
		Laser.StopLaserFire();
		Invoke("laserOn", Game.instance ? Game.instance.BossLaserTimeOff : MainMenu.instance.BossLaserTimeOff);
	}

	private bool hasCaughtShip()
	{
		ShipPhysics ship = ShipPhysics.instance;
		// The ship is caught only once the step count reaches NumberOfSteps, with the laser on in
		// a running, non-passive game, and the ship neither invincible, dead nor falling.
		return Game.instance.GameState == Game.eGameState.RUNNING && !IsPassive() && _laserOn
			&& Game.instance.getCurrentStep() >= Game.instance.NumberOfSteps
			&& !ship.IsInvinsible() && !ship.IsDead && !ship.IsFalling();
	}

	private void destroyShip()
	{
		ShipPhysics ship = ShipPhysics.instance;
		MasterAudio.PlaySound3DAtTransformAndForget("rg_crash", ship.Ship);
		Game.instance.DecLife();
		if (Game.instance.GetNumLives() > 0)
		{
			ship.Respawn();
			Game.instance.gotoMinStep();
		}
		else
		{
			ship.IsDead = true;
			Game.instance.GameOver();
		}
	}

	void Update()
	{
		if (!_active)
		{
			return;
		}

		// it flies behind the ship, following its lane; in the main menu it roams about
		float theta = Theta;
		float beta = ShipPhysics.instance.getVerticalAngle();
		if (Game.instance == null)
		{
			// Example: BossRoamFreq 0.5 gives t one full turn every 2 s, swinging theta
			// RoamDegrees either side of BossTheta; beta moves at half that rate, between
			// StartTrackBeta and StartTrackBeta minus two LaneSpacing.
			float t = Time.time * MainMenu.instance.BossRoamFreq * Mathf.PI * 2f;
			theta = MainMenu.instance.BossTheta + Mathf.Sin(t) * RoamDegrees;
			beta = TrackGenerator.instance.StartTrackBeta - TrackGenerator.instance.LaneSpacing * (1f + Mathf.Sin(t * 0.5f));
		}
		_beta = Mathf.SmoothDamp(_beta, beta, ref _betaVel, LaneFollowTime);

		// Starts AltOffset inside the cylinder on +z, tilts by _beta, then turns by theta + 180
		// about the vertical axis.
		Vector3 p = new Vector3(0, 0, TrackGenerator.instance.CylinderRadius - AltOffset);
		p = Quaternion.AngleAxis(_beta, Vector3.left) * p;
		p = Quaternion.AngleAxis(theta + 180, Vector3.up) * p;
		Boss.position = p;
		Boss.rotation = Quaternion.AngleAxis(theta, Vector3.up) * Quaternion.AngleAxis(_beta, Vector3.right);
		Laser.CurrentTarget.position = ShipPhysics.instance.Ship.position;

		// hasCaughtShip reads Game.instance without a check, so the Game test must come first.
		if (Game.instance && hasCaughtShip())
		{
			destroyShip();
		}
	}
}
