using UnityEngine;

// The menu's showroom: one bike model or one level preview at a time.
public class carselection : MonoBehaviour {

	public GameObject[] bikes;
	public GameObject[] levels;
	public int whichcar = 1;		// 1-based
	public int whichlevel = 1;		// 1-based

	public virtual void carselections () {
		whichcar = Wrap(whichcar, bikes);
		ShowOnly(bikes[whichcar - 1]);
	}

	public virtual void levelselections () {
		whichlevel = Wrap(whichlevel, levels);
		ShowOnly(levels[whichlevel - 1]);
	}

	public virtual void setLoading () {
		ShowOnly(null);
	}

	public virtual void setmainmenu () {
		ShowOnly(null);
	}

	// past the last comes the first, before the first the last
	private int Wrap (int which, GameObject[] shown) {
		if (which > shown.Length)
			return 1;
		if (which < 1)
			return shown.Length;
		return which;
	}

	private void ShowOnly (GameObject shown) {
		foreach (GameObject bike in bikes)
			bike.active = bike == shown;
		foreach (GameObject level in levels)
			level.active = level == shown;
	}

}
