/*
 * A component with empty Start and Main; it adds no behaviour.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ACStuntTrigger : MonoBehaviour
{
    public virtual void Start() { }

    public virtual void Main() {}
}
