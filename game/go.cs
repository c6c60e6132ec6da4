/*
 * Calling setgo sets the shared static flag staticscript.goStatic to true.
 */
using UnityEngine;

public class go : MonoBehaviour {

	public virtual void setgo () {
		staticscript.goStatic = true;
	}
	
	public virtual void Main () {
	}
	
}
