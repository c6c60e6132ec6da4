using System;
using UnityEngine;

[Serializable]
public class ObjectRotator : MonoBehaviour
{
	public ObjectRotator()
	{
	}

	/// <summary>
	/// Turns 55 degrees per second around local Y, independent of frame rate.
	/// </summary>
	public virtual void Update()
	{
		((Component)this).transform.Rotate(((float)0), 55f * Time.deltaTime, ((float)0));
	}

	/// <summary>
	/// Disabled while no camera sees it, so Update stops then.
	/// </summary>
	public virtual void OnBecameVisible()
	{
		((Behaviour)this).enabled = true;
	}

	public virtual void OnBecameInvisible()
	{
		((Behaviour)this).enabled = false;
	}

	public virtual void Main()
	{
	}
}
