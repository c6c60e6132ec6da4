using UnityEngine;

public class ACAnimLoop : MonoBehaviour {

	public string[] animations;
	
	private int curAnim;
	private Animation animControl;
	
	private bool isActive;

	// Use this for initialization
	public virtual void Awake () {
		animControl = GetComponentInChildren(typeof(Animation)) as Animation;
		StartLoop();
	}
	
	public virtual void StartLoop () {
		isActive = true;
		curAnim = 0;
		animControl.Play(animations[curAnim]);
	}
	
	public virtual void StopLoop () {
		isActive = false;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (isActive && !animControl.IsPlaying(animations[curAnim])) {
			// advance to the next animation in the list
			curAnim++;
			if (curAnim >= animations.Length) {
				curAnim = 0;
			}
			animControl.Play(animations[curAnim]);
		}
	}
	
	public virtual void Main () {
	}
	
}
