/*
 * Spins this object about its local Y axis at 55 degrees per second, but only while a renderer
 * reports it visible.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectRotator : MonoBehaviour
{
	public ObjectRotator()
	{
	}

	public virtual void Update()
	{
		transform.Rotate(0f, 55f * Time.deltaTime, 0f);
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
