/*
 * Makes this object's world position trail the parent's with SmoothDamp; a 0.01 s smooth time
 * keeps it close, and velocity carries SmoothDamp's state between frames.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ACLevel : MonoBehaviour
{
    public Transform parent;
    private Vector3 localPosition = Vector3.zero;
    private GameObject player;
    private Vector3 velocity = Vector3.zero;

    public virtual void Awake()
    {
        this.localPosition = this.transform.localPosition;
        this.player = GameObject.FindWithTag("player");
    }
    
    public virtual void Update() => this.transform.position = Vector3.SmoothDamp(this.transform.position, this.parent.position, ref this.velocity, 0.01f);

    public virtual void Main() {}
}
