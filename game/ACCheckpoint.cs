using UnityEngine;

public class ACCheckpoint : MonoBehaviour {

	// Update is called once per frame
	public virtual void  Update ()
	{
	}
	
	public virtual void  Main () {}
}
