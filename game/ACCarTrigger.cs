/*
 * Activates the assigned ACComputerControl when activate is called, and does nothing when none is
 * set.
 */
using UnityEngine;

public class ACCarTrigger : MonoBehaviour {

	public ACComputerControl target;
	
	public virtual void  activate ()
	{
		if (target)
		{
			print("Activating car "+(target));
			target.Activate();
		}
	}
	
	public virtual void  Main () {}

}
