/*
 * Watches the player's bike for crashes and replaces it with physics props when one happens.
 * Rolling past 60 degrees asks the attack component to crash. A hard hit on another rigidbody, or
 * a hard hit on a steep static surface, spawns a rider ragdoll and a static bike that inherit the
 * bike's motion, points the follow camera at the ragdoll and reports the death to the pause menu.
 * Entering a trigger named "bounds" ends the game.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ACPlayer : MonoBehaviour
{
    public float m_CrashVelocity = 50f;
    public float crashSlopeLimit = 60f;
    public float m_DeathVelocity = 40.28f;
    public Transform m_HondaRagdoll;
    public Transform m_HarleyRagdoll;
    public Material ragdollMaterial;
    public Transform m_HondaStaticBike;
    public Transform m_HarleyStaticBike;
    public Material bikeMaterial;
    public GameObject rightEnemy;
    public GameObject leftEnemy;
    public bool isHonda = false;
    private bool m_bCrashed = false;
    private Camera m_Camera;
    private pauseMenu m_PauseMenu;
    private ACAttack m_Attack;
    
    public virtual IEnumerator Start()
    {
        this.m_Camera = GameObject.FindWithTag("MainCamera").camera;
        if (m_Camera == null)
            print("Could not find object with tag \"MainCamera\"");
        this.m_Attack = this.GetComponentInChildren(typeof(ACAttack)) as ACAttack;
        // The pause menu is looked up only 0.2 s after start, so it is null until then.
        yield return new WaitForSeconds(0.2f);
        this.m_PauseMenu = GameObject.FindWithTag("level control").GetComponent(typeof(pauseMenu)) as pauseMenu;
    }
    
    public virtual void Update()
    {
        // eulerAngles.z lies in 0 to 360, so a value above 60 and below 300 means a roll past 60
        // degrees either way.
        if (Mathf.Abs(this.transform.localRotation.eulerAngles.z) > 60 && Mathf.Abs(this.transform.localRotation.eulerAngles.z) < 300 && !this.m_Attack.HasCrashed())
            this.m_Attack.Crash();
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.name == "bounds")
            this.m_PauseMenu.OnGameOver();
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (this.m_bCrashed)
            return;
        // Every contact runs the same whole-collision test, and m_bCrashed, set inside Ragdoll,
        // ends the loop after the first crash.
        ContactPoint[] contacts = collision.contacts;
        foreach (ContactPoint contact in contacts) {
            if (this.m_bCrashed)
                break;
            if (collision.rigidbody) {
                // With m_CrashVelocity 50, a relative speed above 50 (squared 2500) is a crash; a
                // hit enemy crashes too.
                if (collision.relativeVelocity.sqrMagnitude > this.m_CrashVelocity * this.m_CrashVelocity && !this.m_Attack.HasCrashed()) {
                    ACEnemy enemy = (ACEnemy) collision.gameObject.GetComponentInChildren(typeof(ACEnemy));
                    if (enemy)
                        enemy.Crash();
                    this.m_Attack.StopTrickAudio();
                    this.Ragdoll();
                    this.m_PauseMenu.OnPlayerDeath();
                }
            } else {
                // With crashSlopeLimit 60 the threshold is 1 - 60/90 = 0.333; a contact normal
                // whose dot with up is below this, more than about 70.5 degrees from vertical,
                // counts as a wall.
                float slopeThreshold = this.crashSlopeLimit / 90f;
                slopeThreshold = 1f - slopeThreshold;
                if (collision.relativeVelocity.sqrMagnitude > this.m_CrashVelocity * this.m_CrashVelocity) {
                    ContactPoint[] slopeContacts = collision.contacts;
                    foreach (ContactPoint slopeContact in slopeContacts)
                        if (Vector3.Dot(slopeContact.normal, Vector3.up) < slopeThreshold) {
                            this.m_Attack.StopTrickAudio();
                            this.Ragdoll();
                            this.m_PauseMenu.OnPlayerDeath();
                            break;
                        }
                }
            }
        }
    }

    public virtual void Ragdoll()
    {
        this.m_Attack.CrashSound(true);
        // Velocities are read before the object is deactivated so the spawned pieces carry the
        // bike's motion.
        Vector3 velocity = this.rigidbody.velocity;
        Vector3 angularVelocity = this.rigidbody.angularVelocity;
        Vector3 ragdollPosition = this.transform.position - new Vector3(0, 0, 0);
        // The rider is spawned pitched 45 degrees forward, and the bike 1.25 units lower.
        Quaternion ragdollRotation = Quaternion.Euler(this.transform.rotation.eulerAngles + new Vector3(45, 0, 0));
        Transform ragdoll = null;
        if (this.isHonda)
            ragdoll = UnityEngine.Object.Instantiate(this.m_HondaRagdoll, ragdollPosition, ragdollRotation) as Transform;
        else
            ragdoll = UnityEngine.Object.Instantiate(this.m_HarleyRagdoll, ragdollPosition, ragdollRotation) as Transform;
        var ragdollRenderers = ragdoll.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        foreach (SkinnedMeshRenderer ragdollRenderer in ragdollRenderers)
            ragdollRenderer.material = this.ragdollMaterial;
        Vector3 bikePosition = this.transform.position - new Vector3(0, 1.25F, 0);
        Transform bike = null;
        if (this.isHonda)
            bike = UnityEngine.Object.Instantiate(this.m_HondaStaticBike, bikePosition, this.transform.rotation) as Transform;
        else
            bike = UnityEngine.Object.Instantiate(this.m_HarleyStaticBike, bikePosition, this.transform.rotation) as Transform;
        var bikeRenderers = bike.GetComponentsInChildren(typeof(MeshRenderer));
        foreach (MeshRenderer bikeRenderer in bikeRenderers)
            bikeRenderer.material = this.bikeMaterial;
        // The ragdoll body is found by tag across the scene; it is launched at five times the
        // bike's speed, and drag 1 slows every piece.
        Rigidbody ragdollBody = (Rigidbody) GameObject.FindWithTag("ragdoll rigidbody").GetComponent(typeof(Rigidbody));
        Rigidbody bikeBody = (Rigidbody) bike.GetComponentInChildren(typeof(Rigidbody));
        if (ragdollBody && bikeBody) {
            ragdollBody.velocity = velocity * 5;
            bikeBody.velocity = velocity;
            ragdollBody.angularVelocity = angularVelocity;
            bikeBody.angularVelocity = angularVelocity;
            var ragdollBodies = ragdoll.GetComponentsInChildren(typeof(Rigidbody));
            foreach (Rigidbody body in ragdollBodies)
                body.drag = 1f;
            bikeBody.drag = 1f;
        } else
            print("Error could not find rigidbody in ragdoll or bike");
        // The follow camera is pointed at the tagged ragdoll target so it tracks the fallen rider.
        SmoothFollowNew follow = (SmoothFollowNew) m_Camera.GetComponentInChildren(typeof(SmoothFollowNew));
        if (follow)
            if (GameObject.FindWithTag("ragdoll camera target") != null) {
                Transform cameraTarget = GameObject.FindWithTag("ragdoll camera target").transform;
                if (cameraTarget)
                    follow.target = cameraTarget;
            } else
                print("Could not find object with tag \"ragdoll camera target\"");
        else
            print("Error: could not find smooth follow script on camera");
        // The bike is hidden, its collider objects turned off, then itself deactivated, and
        // m_bCrashed blocks a second crash.
        var renderers = this.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        foreach (SkinnedMeshRenderer skinnedRenderer in renderers)
            skinnedRenderer.enabled = false;
        var colliders = this.GetComponentsInChildren(typeof(Collider));
        foreach (Collider childCollider in colliders)
            childCollider.gameObject.active = false;
        this.gameObject.active = false;
        this.m_bCrashed = true;
    }

    public virtual void Main() {}
}
