/*
 * Turns this object to face the main camera every frame, but only runs while a renderer reports it
 * visible.
 */
using System;
using UnityEngine;

[Serializable]
public class FuelCellGlowLookAt : MonoBehaviour
{
	public FuelCellGlowLookAt()
	{
	}

	public virtual void Update()
	{
		transform.LookAt(Camera.main.transform);
	}

	public virtual void OnBecameVisible()
	{
		enabled = true;
	}

	public virtual void OnBecameInvisible()
	{
		enabled = false;
	}

	public virtual void Main()
	{
	}
}
