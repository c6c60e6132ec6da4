using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ACComputerControl : MonoBehaviour
{
    public WheelCollider FrontLeftWheel;
    public WheelCollider FrontRightWheel;
    public WheelCollider RearLeftWheel;
    public WheelCollider RearRightWheel;

    public Transform centerOfMass;
    public Transform rearContactPatch;

    public float resetTime = 5;           //how long the car can be flipped over before it resets itself
    public GameObject waypointContainer;
    public int startingWaypoint;
    public bool forwards = true;          // Set true if the car is in front of the player and should wait
    public bool isCop = false;
    public bool catchUp = true;           // Set true if the AI car should catch up instead of looping around
    public bool canTargetPlayer = true;   // Determines if the car can collide with the player
    public bool isCar = false;            // if false, the object is a helicopter
    public float attackOffset = 1.5f;     // the center of the car outputted to the player for them to choose to use
    public bool isActive = false;         // Used to determine if the car has appeared yet
    public float minimumTargetSpeed = 150;// the minimum speed the ai car must be moving to target the player

    // Wheel Friction Curves
    WheelFrictionCurve wfc;

    // Wheel Array
    Wheel[] wheels = new Wheel[4];

    // Private Variables
    float wheelRadius = 0.4f;		        // fallback wheel radius

    // Engine Values
    float[] engineForceValues;

    // Gears
    float[] gearSpeeds;

    float resetTimer = 0;

    public UnityScript.Lang.Array waypoints;

    int lap = 1;
    float topSpeed;
    int currentWaypoint;

    List<string> checkpointID = new List<string>();

    GameObject playerObject;
    playerCheckpoints plrCheckScript;

    pauseMenu pauseMenuObject;
	ACEnemy enemyScript;
	
	Collider thisCollider;

    public float crashDragTime = 0.5f;    // the time it takes for the drag to max out after a crash

    // Teleporting
    public float acceleration = 10.0f;
    float currentEnginePower;
    int currentGear;

    public GameObject physics;            // the physics object affected by this enemy
    public Transform targetVis;           // a transform showing where the enemy is targeting
    public float velAccel = 10.0f;

    bool canSteer;
    bool canDrive;
    Vector3 lastDirection = Vector3.zero;
    float angle;

    // Ramming
    bool isTargetingPlayer;
    bool isWithinClipDist;                // Used instead of the above to let enemies shorten the distance
    float vel;
    float maxSpeed;
    Quaternion curRot;
    float yaw;
    float preRaceTime;

    // When not targeting player
    public float waypointMaxSpeedAhead = 50.0f;	// the max speed the enemy can travel (in order to catch up to player)
    public float waypointMaxSpeedBehind = 150.0f;	// the max speed the enemy can travel (in order to catch up to player)
    public float waypointAcceleration = 10.0f;	// the acceleration the enemy will use to get from min to max speed
    public float waypointMaxSpeed = 65.0f;
    private float waypointRotationSpeed = 45.0f; // how slow the enemy gets to the next waypoint's rotation

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            ACEnemy enemyScript = (ACEnemy)collision.gameObject.GetComponentInChildren(typeof(ACEnemy));
            if (enemyScript) enemyScript.Crash();
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        ACStuntTrigger stuntScript = other.gameObject.GetComponent(typeof(ACStuntTrigger)) as ACStuntTrigger;
        if (stuntScript && enemyScript) enemyScript.OnStuntTrigger();

        // Take in the next waypoint (reset the lap if the enemy makes it through the course)
        int lapwayCompare = currentWaypoint - (waypoints.length * (lap - 1));

        if ((waypoints[lapwayCompare] as Transform).collider == other)
        {
            if (forwards) currentWaypoint++;
            else if (--currentWaypoint < 0) currentWaypoint = waypoints.length - 1;
        }            

        if (currentWaypoint >= waypoints.length * lap) lap++;
    }

    public virtual void Start()
    {
        //adjust center of mass
        float centerOfMassOffset = -1.5f;
        Vector3 centerOfMass = GetComponent<Rigidbody>().centerOfMass;
        centerOfMass.y = centerOfMassOffset;
        GetComponent<Rigidbody>().centerOfMass = centerOfMass;

        wheels = new Wheel[4];

        //adjust the car body offset (to align with the wheels)
        SetupCenterOfMass();

        //look for the waypoints objects to follow upon initialisation
        GetWaypoints();

        // Initial Target
        currentWaypoint = startingWaypoint;
        preRaceTime = 3;

        pauseMenuObject = GameObject.FindWithTag("level control").GetComponent(typeof(pauseMenu)) as pauseMenu;
        enemyScript = GetComponentInChildren(typeof(ACEnemy)) as ACEnemy;
		thisCollider = GetComponentInChildren(typeof(Collider)) as Collider;

        // Set the police status for the car script
        if (isCop) enemyScript.SetCop();
    }

    // Make the list of waypoints
    public virtual void GetWaypoints()
    {
        // get the list of open points in the track in an array
        Component[] wayPoints = waypointContainer.GetComponentsInChildren(typeof(Transform));

        // create a waypoints list for the enemy
        waypoints = new UnityScript.Lang.Array();

        // create iterators to skip the original point and stay in array bounds
        int i = 0;

        // cycle through the waypoints container array, and push the children into the new array, skipping the original
        foreach (object wayObj in wayPoints)
        {
            Transform wayTrans = wayObj as Transform;

            if (wayTrans != waypointContainer.transform) waypoints.Add(wayTrans);

            i++;
        }
    }

    // Used to get steer value for rotation turning
    public virtual float GetSteer()
    {
        return (-GetComponent<Rigidbody>().angularVelocity.y * 10);
    }

    public virtual void SetCrashVel()
    {
        // Set the player's forwards velocity to zero to stop it from shooting off
        Vector3 _zeroVel = transform.forward * vel;

        GetComponent<Rigidbody>().velocity = _zeroVel;
        vel = 0;
    }

    public virtual void SetCrashDrag()
    {
        // Set the drag coefficient up the max over (crashDragTime) + create a delay
        float curDrag = GetComponent<Rigidbody>().drag;

        float dragVel = Time.deltaTime / crashDragTime;

        GetComponent<Rigidbody>().drag = Mathf.Min(curDrag + dragVel, 1.0f);
    }

    public virtual void Update()
    {
        if (pauseMenuObject.IsActive()) return;

        // Leave the script if this isn't an active car
        if (isCar && !isActive) return;

        // Take in the pre race time and return if the timer is done
        preRaceTime = Mathf.Max(preRaceTime - Time.deltaTime, 0);
        if (preRaceTime != 0) return;
        if (!IsCurWayValid()) return;

        // Get the player and player's script
        if(null == playerObject) playerObject = GameObject.FindWithTag("player");
        if (null == plrCheckScript) plrCheckScript = playerObject.GetComponent(typeof(playerCheckpoints)) as playerCheckpoints;
        ACPlayer plrScript = playerObject.GetComponent(typeof(ACPlayer)) as ACPlayer;
        if (plrScript == null) return;

        Car _playerCarScript = playerObject.GetComponent(typeof(Car)) as Car;

        // If this car has crashed, take in the current vel + drag and stop the ramming
        if (enemyScript && enemyScript.HasCrashed())
        {
            if (vel > 0) SetCrashVel();
            float curDrag = GetComponent<Rigidbody>().drag;
            if (curDrag < 1) SetCrashDrag();
            isWithinClipDist = false;
            isTargetingPlayer = false;
            if (plrScript.leftEnemy == this.gameObject) plrScript.leftEnemy = null;
            else if (plrScript.rightEnemy == this.gameObject) plrScript.rightEnemy = null;
            return;
        }

        CheckIfCarIsFlipped();

        // get the player's distance from the enemy's current waypoint
        int curPlrID = GetCurrentWaypoint() - plrCheckScript.GetCheckpoints();

        // Take in player vel + position
        float playerVel = GetSpeed(playerObject.GetComponent<Rigidbody>());
        float playerDist = (playerObject.transform.position - transform.position).sqrMagnitude;

        // Set maximum distance for ramming and the distance for the car to dock on the player
        float maxTargetDist = 50;
        float attackDist = 20;

        Vector3 attackPoint = new Vector3();

        // Get the position the player is in relation to the enemy
        Vector3 plrEnemyPos = playerObject.transform.InverseTransformPoint(transform.position);
        Vector3 attackVec = new Vector3();

        //calculate necessary velocity
        attackVec = (attackPoint - transform.position).normalized;
        Vector3 plrTangVel = playerObject.GetComponent<Rigidbody>().velocity;

        // Take in the player's velocity
		Vector3 velSquared = attackVec * (attackPoint - GetComponent<Rigidbody>().position).sqrMagnitude * 1;
        Vector3 normVel = playerObject.transform.InverseTransformDirection(velSquared);

        attackVec = (attackPoint - transform.position).normalized;

        // Take in the point to the car as well as the point to the player from the enemy's current waypoint
        int lapwayCompare = currentWaypoint - (waypoints.length * (lap - 1));
        Vector3 wayCarPos = (waypoints[lapwayCompare] as Transform).InverseTransformPoint(transform.position);
        Vector3 wayPlrPos = (waypoints[lapwayCompare] as Transform).InverseTransformPoint(playerObject.transform.position);

        bool targetBehind = wayCarPos.z < wayPlrPos.z;

        #region Ramming if Ramming Player
        if (isTargetingPlayer && !isCop)
            if (playerVel < minimumTargetSpeed || (isWithinClipDist && playerDist > (attackDist * attackDist)) || playerDist > 250000 || _playerCarScript.IsInNitro())
			{
                isTargetingPlayer = false;
                isWithinClipDist = false;

                if (plrScript.leftEnemy == this.gameObject)
                    plrScript.leftEnemy = null;
                else if (plrScript.rightEnemy == this.gameObject)
                    plrScript.rightEnemy = null;
            }
        #endregion

        #region count target attack points
        RaycastHit outcast;
        outcast = new RaycastHit();
        float raydist = 1000;
        float targetLength = 0.25f;
        bool isDirClear = false;

        float enemyMinPlrSpeed = 100;
        if (isCop) enemyMinPlrSpeed = 0;
        

        // Get the left and right positions of the player
        if (plrEnemyPos.x > 0)
        {
            attackPoint = playerObject.transform.position + (playerObject.transform.right * attackOffset);
            if (null == plrScript.rightEnemy && Mathf.Abs(curPlrID) < 2 && playerVel > enemyMinPlrSpeed && playerDist < (maxTargetDist * maxTargetDist))
            {
                if (targetBehind && !_playerCarScript.IsInNitro())
                {
                    isDirClear = true;
                    isTargetingPlayer = true;
                }
            }
        }
        else
        {
            attackPoint = playerObject.transform.position + (-playerObject.transform.right * attackOffset);
            if (null == plrScript.leftEnemy && Mathf.Abs(curPlrID) < 2 && playerVel > enemyMinPlrSpeed && playerDist < (maxTargetDist * maxTargetDist))
            {
                if (targetBehind && !_playerCarScript.IsInNitro())
                {
                    isDirClear = true;
                    isTargetingPlayer = true;
                }
            }
        }
        #endregion

        #region ramming, copying how we know
        // Teleporting the enemy if it's chasing the player
        if (canTargetPlayer && isTargetingPlayer)
        {
            if (plrEnemyPos.x > 0) plrScript.rightEnemy = this.gameObject;
            else plrScript.leftEnemy = this.gameObject;

            if (playerDist < (attackDist * attackDist))
                isWithinClipDist = true;
            else isWithinClipDist = false;

            GetComponent<Rigidbody>().isKinematic = false;

            Vector3 dirToAtk = transform.InverseTransformPoint(attackPoint);
            float angToAtk = dirToAtk.x / dirToAtk.magnitude;
            angToAtk *= 5;

            Vector3 targRot = playerObject.transform.rotation.eulerAngles;
            Vector3 enemyRot = transform.rotation.eulerAngles;

            float dirRot = targRot.y + ((angToAtk * angToAtk) * (Mathf.Sign(angToAtk)));

            Quaternion lastRot = Quaternion.Euler(enemyRot);
            Quaternion nextRot = Quaternion.Euler(0, dirRot, 0);

            transform.rotation = Quaternion.RotateTowards(lastRot, nextRot, 90 * Time.deltaTime);

            // point the car to the player, then move based on that vector
            float targetVel = dirToAtk.z;
            float inverseZ = playerObject.transform.InverseTransformDirection(playerObject.GetComponent<Rigidbody>().velocity).z;

            float playerSignVel = Mathf.Max(inverseZ, 0);
            maxSpeed = Mathf.Clamp(playerSignVel + targetVel, 0, 200);
            velAccel = 50;

            // Linear interpolate vel to the current velocity
            if (vel > maxSpeed)
            {
                vel -= velAccel * Time.deltaTime;
                vel = Mathf.Max(vel, 0);
            }
            else
            {
                vel += velAccel * Time.deltaTime;
                vel = Mathf.Min(vel, 200);
            }

            // set the vector to velocity (to smooth speed in)
            Vector3 velVec = (attackPoint - transform.position).normalized * vel;

            // if the step would overshoot, snap to the attack point
            if ((velVec * Time.deltaTime).sqrMagnitude > (attackPoint - transform.position).sqrMagnitude)
                transform.position = attackPoint;
            else
                transform.position = transform.position + (velVec * Time.deltaTime);
        }

        #endregion ramming, copying how we know
        // Navigate towards waypoints if not targeting player
        else if (!isCop) NavigateTowardsWaypoint(plrScript);
        // Set material colors
        int lapways = currentWaypoint - (waypoints.length * (lap - 1));

        Transform waypointCheck = waypoints[lapways] as Transform;
        waypointCheck.renderer.material.color = new Color(1, 0, 0, 0.25f);
        if (lapways > 0) 
            (waypoints[lapways - 1] as Transform).renderer.material.color = new Color(1, 1, 1, 0.25f);

        // Visualize a target
        if(targetVis) targetVis.position = attackPoint;
    }

    public virtual float GetSpeed(Rigidbody body)
    {
        return body.transform.InverseTransformDirection(body.velocity).z * 3600.0f / 1000.0f;
    }

    // return the index of the next waypoint
    public virtual int GetNextWay(int idx)
    {
        int nxtWay = idx + 1;

        int wayCount = waypoints.length;
        int wayMax = wayCount - 1;

        if (nxtWay > wayMax) nxtWay = 0;

        return nxtWay;
    }

    // return the index of the prev waypoint
    public virtual int GetPrevWay(int idx)
    {
        int prevWay = idx - 1;

        int wayCount = waypoints.length;
        int wayMax = wayCount - 1;

        if (prevWay < 0) prevWay = wayMax;
        return prevWay;
    }

    // return the plr's distance from the waypoint at (idx) index
    public virtual float GetPlrWayDist(int idx)
    {
        Transform wayTrans = waypoints[idx] as Transform;
        Transform plrTrans = playerObject.transform;

        Vector3 plrPos = plrTrans.position;
        return Mathf.Abs(wayTrans.InverseTransformPoint(plrPos).z);
    }

    public virtual float GetWayDist(int idx)
    {
        if (!IsCurWayValid()) return 0;

        Transform wayTrans = waypoints[idx] as Transform;
        Vector3 plrPos = transform.position;

        Vector3 wayPoint = wayTrans.InverseTransformPoint(plrPos);

        return Mathf.Abs(wayPoint.z);
    }

    // return the player's distance normal from the prev waypoint's plane
    public virtual float GetPrevWayDist(int idx, Vector3 pos)
    {
        int prevIdx = GetPrevWay(idx);

        Transform idxWayTrans = waypoints[idx] as Transform;
        Transform preWayTrans = waypoints[prevIdx] as Transform;

        // calculate the normal from the waypoint
        Vector3 prevWayPos = preWayTrans.position;
        Vector3 thisWayPos = idxWayTrans.position;
        Vector3 wayWayNormal = thisWayPos - prevWayPos;

        Vector3 playerToPrevVec = pos - prevWayPos;

        wayWayNormal = wayWayNormal.normalized;
        Vector3 distVector = Vector3.Dot(wayWayNormal, playerToPrevVec) * wayWayNormal;
        return distVector.magnitude;
    }

    // return the player's distance normal from the next waypoint's plane
    public virtual float GetNextWayDist(int idx, Vector3 pos)
    {
        int prevIdx = GetPrevWay(idx);

        Transform idxWayTrans = waypoints[idx] as Transform;
        Transform preWayTrans = waypoints[prevIdx] as Transform;

        // calculate the normal from the waypoint
        Vector3 prevWayPos = preWayTrans.position;
        Vector3 thisWayPos = idxWayTrans.position;
        Vector3 wayWayNormal = thisWayPos - prevWayPos;

        Vector3 nextWayToPlayer = pos - thisWayPos;

        wayWayNormal = wayWayNormal.normalized;
        Vector3 distVector = Vector3.Dot(nextWayToPlayer, wayWayNormal) * wayWayNormal;
        return distVector.magnitude;
    }

    // return the distance between waypoint (idx) and the next way
    public virtual float GetWayWayDist(int idx)
    {
        int nextidx = GetNextWay(idx);

        // Calculate the normal difference
        Transform idxTrans = waypoints[idx] as Transform;
        Transform nextTrans = waypoints[nextidx] as Transform;

        Vector3 idxPos = idxTrans.position;
        Vector3 nextPos = nextTrans.position;

        return (nextPos - idxPos).magnitude;
    }

    // return the distance between the waypoints between idx and beginIdx + count
    public virtual float GetWayWayDist(int beginIdx, int count)
    {
        int currIdx = beginIdx;
        float distance = 0;

        for (int k = 0; k < count; k++)
        {
            float dist = GetWayWayDist(currIdx);
            distance += dist;
            currIdx = GetNextWay(currIdx);
        }

        return distance;
    }

    // return the player's distance from the next waypoint
    public virtual float GetPlrDistBehind(int absWayDiff)
    {
        int playerHasHitWayID = plrCheckScript.GetTrackCheckpoint();
        Transform plrTrans = playerObject.transform;
        Vector3 plrPos = plrTrans.position;
        float plrNextWayDist = GetNextWayDist(playerHasHitWayID, plrPos);

        int waywaySteps = Mathf.Max((absWayDiff - 1), 0);
        float wayWayDist = GetWayWayDist(playerHasHitWayID, waywaySteps);

        int wayID = GetTrackWaypoint();
        Vector3 carPos = transform.position;
        float waywayPrevDist = GetPrevWayDist(wayID, carPos);

        return plrNextWayDist + wayWayDist + waywayPrevDist;
    }

    // return the player's distance from the prev waypoint
    public virtual float GetPlrDistAhead(int absWayDiff)
    {
        int wayID = GetTrackWaypoint();
        Vector3 carPos = transform.position;
        float waywayNextDist = GetNextWayDist(wayID, carPos);

        int waywaySteps = Mathf.Max((absWayDiff - 1), 0);
        float wayWayDist = GetWayWayDist(wayID, waywaySteps);

        int  playerHasHitWayID = plrCheckScript.GetTrackCheckpoint();
        Transform plrTrans = playerObject.transform;
        Vector3 plrPos = plrTrans.position;
        float plrPrevWayDist =  GetPrevWayDist(playerHasHitWayID, plrPos);

        return waywayNextDist + wayWayDist + plrPrevWayDist;
    }

    public virtual float GetPlrDistCur()
    {
        return 0;
    }

    // return the distance between the player and the enemie's closest waypoint
    public virtual float GetPlrDist()
    {
        int enemyWayID = currentWaypoint;
        int playerHasHitWayID = plrCheckScript.GetCheckpoints();


        int absWaySteps = enemyWayID - playerHasHitWayID;     // steps between enemy and player waypoints
        int absWayDiff = Mathf.Abs(absWaySteps);

        float dist = 0;

        if (absWaySteps > 0) dist = GetPlrDistBehind(absWayDiff);
        else if (absWaySteps < 0) dist = GetPlrDistAhead(absWayDiff);
        else dist = GetPlrDistCur();

        return dist;
    }

    public virtual void NavigateTowardsWaypoint(ACPlayer playerScript)
    {
        // Take in the player's position compared to the waypoint
        int enemyWayID = GetCurrentWaypoint();
        int playerHasHitWayID = plrCheckScript.GetCheckpoints();

        // Calculate the number of steps forward from the current waypoint
        int absWaySteps = enemyWayID - playerHasHitWayID;
        GetComponent<Rigidbody>().isKinematic = true;

        // Need up direction of the waypoint to peg onto the plane
        int lapwayCompare = currentWaypoint - (waypoints.length * (lap - 1));
        Transform wayTrans = waypoints[lapwayCompare] as Transform;

        float pointX = wayTrans.position.x;
        float pointY = transform.position.y;

        Vector3 waypointPos = new Vector3(pointX, pointY, wayTrans.position.z);
        Vector3 normalToWaypoint = (waypointPos - transform.position).normalized;
        float maxWayDist = 1000;

        // Pick the max speed from the difference between the waypoints
        if (catchUp)
            if(absWaySteps > -1)
                maxSpeed = waypointMaxSpeedAhead;
            else
                maxSpeed = waypointMaxSpeedBehind;
        else
            maxSpeed = waypointMaxSpeed;

        // Set velocity to the target
        velAccel = waypointAcceleration;

        // Linear interpolate vel to the current velocity
        if (vel > maxSpeed)
        {
            vel -= velAccel * Time.deltaTime;
            vel = Mathf.Max(vel, maxSpeed);
        }
        else
        {
            vel += velAccel * Time.deltaTime;
            vel = Mathf.Min(vel, maxSpeed);
        }

        // always move forward (makes the objects controllable)
        Vector3 velVec = transform.forward * vel;

        transform.position = transform.position + (velVec * Time.deltaTime);

        float carHeight = transform.position.y + 0.5f;
        transform.position = new Vector3(transform.position.x, carHeight, transform.position.z);

        // Test the normal of the dropping height
        RaycastHit hit;
        hit = new RaycastHit();

        // Check the normal of the car body
        if (rigidbody.SweepTest(-transform.up, out hit, maxWayDist))
        {
            float heightTestRet = transform.position.y - (hit.distance - 0.25f);

            transform.position = new Vector3(transform.position.x, heightTestRet, transform.position.z);
            if(isCar)transform.up = hit.normal;
        }
        else
        {
            float recenter = transform.position.y - 0.5f;
            transform.position = new Vector3(transform.position.x, recenter, transform.position.z);
        }

        // Linear interpolate yaw to the current rotation
        float yawMax = wayTrans.localEulerAngles.y;
        float yawVel = 50;

        if (yaw > yawMax)
        {
            yaw -= yawVel * Time.deltaTime;
            yaw = Mathf.Max(yaw, yawMax);
        }
        else
        {
            yaw += yawVel * Time.deltaTime;
            yaw = Mathf.Min(yaw, yawMax);
        }

        Quaternion oldDir = new Quaternion();
        Quaternion newDir = new Quaternion();

        oldDir.SetLookRotation(transform.forward);
        newDir.SetLookRotation(normalToWaypoint);

        float dynamicRotSpeed = Mathf.Pow(vel, 2.0f) * 0.05f;
        float velRotSpeed = dynamicRotSpeed * Time.deltaTime;

        transform.rotation = Quaternion.RotateTowards(oldDir, newDir, velRotSpeed);

        // Make sure the player is set to null
        if (playerScript.leftEnemy == this.gameObject)
            playerScript.leftEnemy = null;
        else if (playerScript.rightEnemy == this.gameObject)
            playerScript.rightEnemy = null;
    }

    public virtual void LateUpdate() { }

    public virtual void FixedUpdate()
    {
        if (preRaceTime != 0) return;
        if (enemyScript && enemyScript.HasCrashed()) return;

        CalculateState();
    }

    // Used for setting the center of mass of the car (an enemy used in particular, but this works for the player)
    public virtual void SetupCenterOfMass()
    {
        if (null != centerOfMass)
            GetComponent<Rigidbody>().centerOfMass = centerOfMass.localPosition;
    }

    // Reset diagonally if the player is on their side or roof for more than (resetTime)
    public virtual void CheckIfCarIsFlipped()
    {
        if (transform.localEulerAngles.z > 80 && transform.localEulerAngles.z < 280)
            resetTimer += Time.deltaTime;
        else
            resetTimer = 0f;

        if (resetTimer > resetTime) FlipCar();
    }

    // Reset the car's position + zero the velocity
    public virtual void FlipCar()
    {
        transform.rotation = Quaternion.LookRotation(transform.forward);
        transform.position = transform.position + (Vector3.up * 0.5f);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        resetTimer = 0;
        currentEnginePower = 0;
    }

    public virtual void CalculateState()
    {
        canSteer = false;
        canDrive = false;

        // Determine if any wheels are touching the ground, so the player can drive/ not drive
        if (FrontLeftWheel.isGrounded || FrontRightWheel.isGrounded) canSteer = true;
        if (RearLeftWheel.isGrounded || RearRightWheel.isGrounded) canDrive = true;
    }

    // This is used to determine whether the ai car is ahead of the player in the level or not
    public virtual float GetDot()
    {
        if (!IsCurWayValid()) return 0;

        // Vector from the current waypoint to the position of the car
        int trackWay = GetTrackWaypoint();
        int nextWay = GetTrackWaypoint() + 1;
        if (nextWay >= waypoints.length) nextWay = 0;

        Vector3 wayToNextWayVec = (waypoints[nextWay] as Transform).position - (waypoints[trackWay] as Transform).position;
        Vector3 wayToCarVec = transform.position - (waypoints[trackWay] as Transform).position;

        float retDot = Mathf.Round(Vector3.Dot(wayToCarVec, wayToNextWayVec));
        // Take in the dot product of the two vectors (>0 means the enemy is in front of the player, and vice versa
        return retDot;
    }

    public virtual float GetWayDist()
    {
        return (IsCurWayValid()) ? Mathf.Abs((waypoints[GetTrackWaypoint()] as Transform).InverseTransformPoint(transform.position).z) : 0;
    }

    public virtual int GetLap()
    {
        return lap;
    }

    public virtual int GetCurrentWaypoint()
    {
        return currentWaypoint;
    }

    public virtual int GetTrackWaypoint()
    {
        int trackWay = 0;

        if (null != waypoints)
        {
            int wayCount = waypoints.length;
            trackWay = currentWaypoint - (wayCount * (lap - 1));
        }

        return trackWay;
    }

    public virtual bool IsCurWayValid()
    {
        int wayCount = waypoints.length;

        return GetTrackWaypoint() > -1 && GetTrackWaypoint() < wayCount;
    }

    public virtual void Activate()
    {
        isActive = true;
    }
}
