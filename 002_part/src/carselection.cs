using UnityEngine;

// The menu's showroom: one bike model or one level preview at a time.
public class carselection : MonoBehaviour {

	public GameObject[] bikes;
	public GameObject[] levels;
	public int whichcar = 1;		// 1-based
	public int whichlevel = 1;		// 1-based

	public virtual void carselections () {
		if (whichcar > bikes.Length)
			whichcar = 1;
		if (whichcar < 1)
			whichcar = bikes.Length;
		ShowOnly(bikes[whichcar - 1]);
	}

	public virtual void levelselections () {
		if (whichlevel > levels.Length)
			whichlevel = 1;
		if (whichlevel < 1)
			whichlevel = levels.Length;
		ShowOnly(levels[whichlevel - 1]);
	}

	public virtual void setLoading () {
		ShowOnly(null);
	}

	public virtual void setmainmenu () {
		ShowOnly(null);
	}

	private void ShowOnly (GameObject shown) {
		foreach (GameObject bike in bikes)
			bike.active = bike == shown;
		foreach (GameObject level in levels)
			level.active = level == shown;
	}

}
