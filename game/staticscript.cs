using UnityEngine;

// The countdown's "go" flag: go.setgo sets it, PlayerCar_Script waits for it.
public class staticscript : MonoBehaviour {

	public static bool goStatic;

}
