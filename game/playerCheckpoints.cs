/*
 * Gathers the track waypoints once at Awake and counts the player through them in order. A trigger
 * entry counts only when its collider belongs to the expected waypoint; the running count never
 * resets, and the lap rises each time the count reaches the waypoint total times the lap. The
 * other methods derive position within the lap from that count.
 */
using System;
using UnityEngine;

[Serializable]
public class playerCheckpoints : MonoBehaviour {

	public GameObject m_CurrentCheckpoint;
    public int waypointLength;
    public int posi;
	public GameObject displayText;
	private UnityScript.Lang.Array m_Waypoints;
	private UnityScript.Lang.Array checkpoints;
	private int m_iLap=1;
	private int m_iCheckpoints;
	private ranking levelControl;
	public float dotis;
	
	public void Awake(){
	   levelControl=GameObject.FindWithTag("level control").GetComponent(typeof(ranking)) as ranking;
	   GetWaypoints();
	}
	
	public void GetWaypoints()
	{
        GameObject parent=GameObject.FindWithTag("Waypoints");
        Component[] children=parent.GetComponentsInChildren(typeof(Transform));
        m_Waypoints=new UnityScript.Lang.Array();
        checkpoints=new UnityScript.Lang.Array();
        foreach(Component child in children)
        {
            Transform t=child as Transform;
            // GetComponentsInChildren also returns the parent's own transform, which is skipped
            // here.
            if(t!=parent.transform)
            {
                t.gameObject.renderer.enabled=false;
                // Writing at index length appends, keeping both arrays aligned index for index.
                m_Waypoints[m_Waypoints.length]=t;
                ACCheckpoint script=t.GetComponent(typeof(ACCheckpoint)) as ACCheckpoint;
                if(script)
                    checkpoints[checkpoints.length]=true;
                else
                    checkpoints[checkpoints.length]=false;
            }
            
        }
	}
		
//Controls the checkpoints the player must pass through
	public void OnTriggerEnter(Collider other) {
	   if(m_Waypoints==null)
	       return;
	    // Index within the current lap: with 5 waypoints, lap 2 and 7 passed, trackCP is 7 - 5 =
	    // 2.
	    int trackCP= m_iCheckpoints -m_Waypoints.length * (m_iLap - 1);

	    if((m_Waypoints[trackCP] as Transform).collider==other) {
	        m_iCheckpoints=m_iCheckpoints+1;

//Lap regulator
      			if (m_iCheckpoints >= (m_Waypoints.length*m_iLap))
      			{
      				m_iLap++;
      			}
                // trackCP still holds the waypoint just passed, read before the count moved on.
                if((bool)checkpoints[trackCP])
	            levelControl.ResetCheckpointTime(true);
		}
		}
	
	//Projects the player's offset from the current checkpoint onto the direction to the next one
	public float GetDot(){

	    int current=GetTrackCheckpoint();
	    int next=GetTrackCheckpoint()+1;
	    if(next>=m_Waypoints.length)
	        next=0;
        Vector3 v=(m_Waypoints[next] as Transform).position - (m_Waypoints[current] as Transform).position;
        Vector3 v2=transform.position - (m_Waypoints[current] as Transform).position;
        // The segment vector is not normalized, so the result scales with segment length; it turns
        // positive once the player is past the current waypoint, and the last waypoint pairs with
        // the first.
        return  Mathf.Round(Vector3.Dot(v2,v));
	}
	
	public void Update() {
	}

	public float GetCheckDist(){
	    if(m_Waypoints==null || m_Waypoints.length==0)
	        return 0;
	        
      return Mathf.Abs((m_Waypoints[GetTrackCheckpoint()] as Transform).InverseTransformPoint(transform.position).z);
	}

	public int GetLap() {
		return m_iLap;
	}
	
	public int GetCheckpoints()
	{
	    return m_iCheckpoints;
	}
	
	public int GetTrackCheckpoint()
	{
		return m_iCheckpoints -m_Waypoints.length * (m_iLap - 1);
	}
}
