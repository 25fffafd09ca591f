/*
 * Runs drone attack waves. Restart schedules SwarmDrones to repeat using Game.instance's delay and
 * period. Each run, while the game is running and attacks are allowed, it calls TrySpawn with a
 * wave size that grows 1, 2, 3 and then stays at 3. TrySpawn frees every point and starts
 * SpawnADroid repeating. Each SpawnADroid call clones one drone with unused random points and
 * cancels itself once the wave count is reached. Drones leave through RemoveDrone, and an empty
 * list lets the next wave start. Stop destroys the drones and cancels both invocations.
 */
using UnityEngine;
using System.Collections.Generic;

public class DroneAttackController : MonoBehaviour {
public Drone DronePrefab;
	public static DroneAttackController instance;

	public List<DroneSpawnPoint> DroneSpawnPoints = new List<DroneSpawnPoint>();
	public List<DroneHoverPoint> DroneHoverPoints = new List<DroneHoverPoint>();
	public List<DroneExitPoint> DroneExitPoints = new List<DroneExitPoint>();

	public float DroneMoveSpeed = 100;

	public int MaxNumDronesToSpawn = 3;

	List<Drone> _dronesInGame = new List<Drone>();

	private int _numDronesSpawned = 0;
	private int _numDronesToSpawn = 1;

	private int _numDronesNextSwarm = 1;
	public float DroneSpawnPeriod = 1.0f;

	public void Stop()
	{
		foreach(Drone d in _dronesInGame)
		{
			Destroy(d.gameObject);
		}

		_dronesInGame.Clear();
		CancelInvoke("SwarmDrones");
		CancelInvoke("SpawnADroid");
	}

	public void Restart()
	{
		Stop();
		_numDronesNextSwarm = 1;
		InvokeRepeating("SwarmDrones", Game.instance.DroneAttackInitialDelaySeconds, Game.instance.DroneAttackPeriodSeconds);
	}

	public void SwarmDrones()
	{
		if (Game.instance.GameState == Game.eGameState.RUNNING)
		{
			if (ShipPhysics.instance.AreAttacksAllowed())
			{
				TrySpawn(_numDronesNextSwarm);
				_numDronesNextSwarm +=1;
				// After 3, the increment gives 4 and the clamp returns 3.
				_numDronesNextSwarm = Mathf.Clamp(_numDronesNextSwarm, 1, 3);
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
	
	}

	void SpawnADroid()
	{
		// Example: for a wave of 2, calls at 0 and one period spawn drones, and the third call
		// cancels the repetition.
		if (_numDronesSpawned >= _numDronesToSpawn)
		{
			CancelInvoke("SpawnADroid");
			return;
		}

		Drone d = CloneTool.Clone(DronePrefab, transform);

		// The lists hold the derived types, so these casts succeed.
		d.SpawnPoint = (DroneSpawnPoint)getRandomSpawnPoint();
		d.HoverPoint = (DroneHoverPoint)getRandomHoverPoint();
		d.ExitPoint = (DroneExitPoint)getRandomExitPoint();
		d.Controller = this;

		d.MaxSpeed = DroneMoveSpeed;
		_dronesInGame.Add(d);
		_numDronesSpawned ++;
	}

	public void RemoveDrone(Drone drone)
	{
		_dronesInGame.Remove(drone);
		Destroy(drone.gameObject);
	}

	DroidPoint getRandomSpawnPoint()
	{
		List<DroidPoint> droidpts = new List<DroidPoint>();

		foreach(DroidPoint dp in DroneSpawnPoints)
		{
			if (!dp.Used)
			{
				droidpts.Add(dp);
			}
		}
		// Each list needs at least as many points as drones in a wave. With none unused, Count is
		// 0 and droidpts[0] throws.
		int idx = Random.Range(0, droidpts.Count);

		// Marking the point prevents two drones in one wave from sharing it.
		droidpts[idx].Used = true;
		return droidpts[idx];
	}

	DroidPoint getRandomHoverPoint()
	{
		List<DroidPoint> droidpts = new List<DroidPoint>();
		
		foreach(DroidPoint dp in DroneHoverPoints)
		{
			if (!dp.Used)
			{
				droidpts.Add(dp);
			}
		}
		int idx = Random.Range(0, droidpts.Count);
		
		droidpts[idx].Used = true;
		return droidpts[idx];
	}

	DroidPoint getRandomExitPoint()
	{
		List<DroidPoint> droidpts = new List<DroidPoint>();
		
		foreach(DroidPoint dp in DroneExitPoints)
		{
			if (!dp.Used)
			{
				droidpts.Add(dp);
			}
		}
		int idx = Random.Range(0, droidpts.Count);
		
		droidpts[idx].Used = true;
		return droidpts[idx];
	}

	public void TrySpawn(int numdroids)
	{
		// Only one wave runs at a time. A swarm call during a wave is skipped, but the wave size
		// still grows.
		if (_dronesInGame.Count>0)
		{
			print ("Failed to spawn droids.  Some are already in progress");
			return;
		}
		foreach(DroidPoint dp in DroneSpawnPoints)
		{
			dp.Used = false;
		}
		
		foreach(DroidPoint dp in DroneHoverPoints)
		{
			dp.Used = false;
		}
		
		foreach(DroidPoint dp in DroneExitPoints)
		{
			dp.Used = false;
		}

		_numDronesToSpawn = numdroids;
		_numDronesSpawned = 0;

		// A delay of 0 spawns the first drone immediately.
		InvokeRepeating("SpawnADroid", 0, DroneSpawnPeriod);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
