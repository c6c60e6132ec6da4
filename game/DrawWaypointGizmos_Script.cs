using System;
using UnityEngine;

[Serializable]
public class DrawWaypointGizmos_Script : MonoBehaviour
{
	public DrawWaypointGizmos_Script()
	{
	}

	/// <summary>
	/// Draws a 1-unit sphere at every child transform. GetComponentsInChildren also returns this
	/// object's own transform, so the parent gets a sphere too.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		object[] componentsInChildren = ((Component)this).gameObject.GetComponentsInChildren(typeof(Transform));
		Transform t;
		int i = 0;
		Component[] array = (Component[])componentsInChildren;
		for (int length = array.Length; i < length; i++)
		{
			t = array[i] as Transform;
			Gizmos.DrawSphere(t.position, 1f);
		}
	}

	public virtual void Main()
	{
	}
}
