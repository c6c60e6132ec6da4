using UnityEngine;

// Loads the chosen level once the menu sets start.
public class loading : MonoBehaviour {

	public int whichlevel;
	public bool start;

	public virtual void Update () {
		if (start)
		{
			start = false;
			Application.LoadLevel(whichlevel);
		}
	}

}
