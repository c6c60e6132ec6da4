/*
 * Keeps the race clock and works out the player's place each frame by counting AI racers ahead.
 * Start gathers the racers once, so arrayLen is their count plus one for the player. Until a
 * player's playerCheckpoints is found, only the clock runs. The other methods are counters and
 * hooks for callers.
 */
using UnityEngine;

// The level control's race state: score, checkpoint time, crashed enemies and the player's place.
public class ranking : MonoBehaviour {

	public int playerScore;
	public float m_fCheckpointTime;
	public playerCheckpoints carp;
	public int arrayLen;
	public int objCount;						// enemies crashed

	private ACComputerControl[] racers;

	public virtual void Start () {
		racers = (ACComputerControl[])FindObjectsOfType(typeof(ACComputerControl));
		arrayLen = racers.Length + 1;
	}

	public virtual void Update () {
		m_fCheckpointTime += Time.deltaTime;

		// the player is spawned after the level starts
		if (carp == null)
		{
			GameObject player = GameObject.FindWithTag("player");
			if (player)
				carp = player.GetComponentInChildren(typeof(playerCheckpoints)) as playerCheckpoints;
			if (carp == null)
				return;
		}

		int ahead = 0;
		foreach (ACComputerControl racer in racers)
		{
			// A racer is ahead when it is on a later waypoint, or on the same waypoint with less
			// distance left. With the racer on waypoint 3 and the player on 2, the racer is ahead;
			// both on 3 at 10 and 25, also ahead. Two racers ahead makes the player third.
			if (racer.GetCurrentWaypoint() > carp.GetCheckpoints())
				ahead++;
			else if (racer.GetCurrentWaypoint() == carp.GetCheckpoints() && racer.GetWayDist() < carp.GetCheckDist())
				ahead++;
		}
		carp.posi = ahead + 1;
	}

	public virtual void UpdateObjCount () {
		objCount++;
	}

	public virtual void ResetCheckpointTime (bool reset) {
		if (reset)
			m_fCheckpointTime = 0;
	}

	public virtual void playFinishAudio () {
		(GetComponent(typeof(AudioSource)) as AudioSource).Play();
	}

	public virtual int GetPlayerScore () {
		return playerScore;
	}

}
