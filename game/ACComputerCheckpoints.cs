using UnityEngine;

public class ACComputerCheckpoints : MonoBehaviour {

	private int lap;
	private int checkpoints;
	private int waypointLength;
	
	
	public ACComputerCheckpoints()
	{
		lap = 0;
		waypointLength = 20;
	}
	
	public virtual void  OnTriggerEnter ( Collider other  )
	{	

		// only check off if a waypoint hasn't been hit yet
		
		// first waypoint
		if (other.gameObject.name == "Cube" && lap == 0)
		{
			// check off waypoint
			other.gameObject.name = "Cube1";
			checkpoints++;
		}
		// second waypoint
		else if (other.gameObject.name == "Cube1" && 1 == lap)
		{
			//check off waypoint
			other.gameObject.name = "Cube2";
			checkpoints++;
		}// third waypoint
		else if (other.gameObject.name == "Cube2" && 2 == lap)
		{
			//check off waypoint
			other.gameObject.name = "Cube3";
			checkpoints++; 
		}
		else if (other.gameObject.name == "Cube3" && 3 == lap)
		{
			//check off waypoint
			other.gameObject.name = "Cube4";
			checkpoints++; 
		}
		
		if (checkpoints >= waypointLength)
		{
			checkpoints = 0;
			lap++;
		}
	}

	public virtual void  Main () {}
}
