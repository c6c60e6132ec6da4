/*
 * Walks a pedestrian along waypoints that are child transforms of a container, one index at a
 * time. Awake builds the waypoint list and spawns the visual model. Each physics step then snaps
 * the body to the ground, moves it forward and turns it toward the current waypoint. Entering that
 * waypoint's trigger moves the index on. A collision with any rigidbody swaps in a ragdoll once
 * and deactivates the pedestrian.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class ACPedestrian : MonoBehaviour
{
    public GameObject waypointContainer;
    public GameObject ragdollPrefab;
    public GameObject modelPrefab;
    public Material modelMaterial;
    public int startingWaypoint;
    public bool forwards = true;
    public float walkSpeed = 1.5f;
    public float turnSpeed = 1;
    private Array waypoints;
    private int currentWaypoint;
    private int lap = 1;
    private Animation animationControl;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private GameObject modelInstance;
    private GameObject ragdollInstance;
    private float velocity;
    private bool isDead;
    
    public virtual void Awake()
    {
        this.GetWaypoints();
        this.currentWaypoint = this.startingWaypoint;
        // The model is dropped 0.95 units and turned 180 degrees about y to line up with this
        // object's forward; Ragdoll uses the same 0.95 offset.
        Vector3 spawnPosition = this.transform.position + new Vector3(0, -0.95f, 0);
        Quaternion spawnRotation = this.transform.rotation * Quaternion.Euler(0, 180, 0);
        this.modelInstance = (GameObject) UnityEngine.Object.Instantiate(this.modelPrefab, spawnPosition, spawnRotation);
        this.modelInstance.transform.parent = this.transform;
        var renderers = this.modelInstance.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        foreach (SkinnedMeshRenderer meshRenderer in renderers)
            meshRenderer.material = this.modelMaterial;
        this.animationControl = (Animation) this.GetComponentInChildren(typeof(Animation));
        this.skinnedMeshRenderer = (SkinnedMeshRenderer) this.GetComponentInChildren(typeof(SkinnedMeshRenderer));
        this.animationControl.Play("walk");
    }

    public virtual void GetWaypoints()
    {
        // The container's own transform is among the results and is skipped below; each waypoint's
        // renderer is hidden so the markers do not show.
        Array children = (Array) this.waypointContainer.GetComponentsInChildren(typeof(Transform));
        waypoints = new Array();
        foreach (object child in children)
        {
            Transform waypoint = child as Transform;
            if (waypoint != waypointContainer.transform)
            {
                waypoint.renderer.enabled = false;
                // Writing at index length appends to the Array.
                waypoints[waypoints.length] = waypoint;
            }
        }
    }
    
    public virtual void OnTriggerEnter(Collider other)
    {
        // Only the current waypoint's collider advances the index; with 4 waypoints, walking
        // forwards from index 3 moves to 4, IsCurWayValid turns false and FixedUpdate stops moving
        // the pedestrian.
        if (this.IsCurWayValid() && (waypoints[this.currentWaypoint] as Transform).collider == other)
            if (this.forwards)
                this.currentWaypoint++;
            else
                this.currentWaypoint--;
    }
    
    public virtual void OnCollisionEnter(Collision other)
    {
        // isDead ensures only the first rigidbody hit spawns a ragdoll.
        if (other.rigidbody && !this.isDead)
        {
            this.isDead = true;
            this.Ragdoll();
        }
    }

    public virtual void Ragdoll()
    {
        GameObject ragdoll = (GameObject) UnityEngine.Object.Instantiate(this.ragdollPrefab, this.transform.position - new Vector3(0, 0.95f, 0), this.transform.rotation);
        var renderers = ragdoll.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        foreach (SkinnedMeshRenderer meshRenderer in renderers)
            meshRenderer.material = this.modelMaterial;
        this.skinnedMeshRenderer.enabled = false;
        // Deactivating the object stops its physics and updates.
        this.gameObject.active = false;
    }

    public virtual void FixedUpdate()
    {
        if (!this.IsCurWayValid() || this.isDead)
            return;
        this.NavigateTowardsWaypoint();
    }

    public virtual void NavigateTowardsWaypoint()
    {
        RaycastHit hit;
        hit = default(RaycastHit);
        // The ground ray skips the Pedestrian layer so it does not hit this pedestrian or others;
        // if it hits nothing, the pedestrian neither moves nor turns this step.
        int layerMask = 1 << LayerMask.NameToLayer("Pedestrian");
        layerMask = ~layerMask;
        if (Physics.Raycast(this.transform.position, -Vector3.up, out hit, float.PositiveInfinity, layerMask))
        {
            // Snaps to 1 unit above the ground, then moves forward by walkSpeed per second of
            // physics time.
            this.rigidbody.position = hit.point + new Vector3(0, 1, 0);
            Vector3 step = this.transform.forward * this.walkSpeed;
            this.rigidbody.position = this.rigidbody.position + step * Time.deltaTime;
            Transform target = waypoints[currentWaypoint] as Transform;
            float targetX = target.position.x;
            float ownY = this.transform.position.y;
            Vector3 flatTarget;
            Vector3 direction;
            Quaternion  current;
            Quaternion  desired;
            Vector3 targetPosition = target.position;
            // The target is flattened to this pedestrian's height so the turn is about the
            // vertical axis only.
            flatTarget = new Vector3(targetX, ownY, targetPosition.z);
            direction = (flatTarget - this.transform.position).normalized;
            current = default(Quaternion);
            desired = default(Quaternion);
            current.SetLookRotation(this.transform.forward);
            desired.SetLookRotation(direction);
            // Turns at most turnSpeed degrees per physics step.
            this.rigidbody.rotation = Quaternion.RotateTowards(current, desired, this.turnSpeed);
        }
    }

    public virtual bool IsCurWayValid() => this.currentWaypoint > -1 && this.currentWaypoint < this.waypoints.length;

    public virtual void Main() {}
}
