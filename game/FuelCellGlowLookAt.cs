using System;
using UnityEngine;

[Serializable]
public class FuelCellGlowLookAt : MonoBehaviour
{
	public FuelCellGlowLookAt()
	{
	}

	/// <summary>
	/// Runs only while visible, since the visibility callbacks below toggle enabled.
	/// </summary>
	public virtual void Update()
	{
		((Component)this).transform.LookAt(((Component)Camera.main).transform);
	}

	/// <summary>
	/// These callbacks need a Renderer on this object.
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
