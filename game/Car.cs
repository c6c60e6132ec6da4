/*
 * Counts nitro down each frame. While nitro runs, the button is ignored and its texture hidden.
 * When the count reaches zero, nitro ends on the rider's ACAttack and the button shows again.
 * Start must find the Input-tagged object and the child ACAttack first.
 */
using UnityEngine;

// The player vehicle's nitro: the Nitro button starts it for nitroTime seconds.
public class Car : MonoBehaviour {

	public float nitroTime = 3.0f;

	private float nitroLeft;
	private ACInput input;
	private ACAttack attack;

	public virtual void Start () {
		input = GameObject.FindWithTag("Input").GetComponent(typeof(ACInput)) as ACInput;
		attack = GetComponentInChildren(typeof(ACAttack)) as ACAttack;
		input.EnableNitroTex(true);
	}

	public virtual void Update () {
		if (nitroLeft > 0)
		{
			// Clamping at zero makes the equality test below true exactly once.
			nitroLeft = Mathf.Max(nitroLeft - Time.deltaTime, 0);
			if (nitroLeft == 0)
			{
				attack.SetInNitro(false);
				input.EnableNitroTex(true);
			}
		}
		else if (input.GetNitro() && !attack.HasCrashed())
		{
			nitroLeft = nitroTime;
			attack.SetInNitro(true);
			input.EnableNitroTex(false);
		}
	}

	public virtual bool IsInNitro () {
		return nitroLeft > 0;
	}

}

public class Wheel {
}
