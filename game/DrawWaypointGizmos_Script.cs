/*
 * Draws a one-unit sphere gizmo in the editor at this object's position and at each child's
 * position.
 */
using System;
using UnityEngine;

[Serializable]
public class DrawWaypointGizmos_Script : MonoBehaviour
{
	public DrawWaypointGizmos_Script()
	{
	}

	public virtual void OnDrawGizmos()
	{
		foreach (Transform t in gameObject.GetComponentsInChildren(typeof(Transform)))
		{
			Gizmos.DrawSphere(t.position, 1f);
		}
	}

	public virtual void Main()
	{
	}
}
