/*
 * Moves this object each frame by a sum of steering vectors: cohesion toward and repulsion from
 * neighbouring flockers, plus a pull toward positionToReach or targetToReach's position.
 * Neighbours come from OnTriggerStay on this object's sphere collider, and FixedUpdate empties the
 * list before each physics step's trigger calls refill it. A positionToReach of Vector3.zero means
 * no goal. Steers are per-frame displacements, not scaled by Time.deltaTime.
 */
using UnityEngine;
using System.Collections.Generic;


public class FlockBehavior : MonoBehaviour
{
    public bool AttractOnly = false;
    
    public Transform targetToReach;
    public Vector3 positionToReach;

    private float cohesionForce		= 0.01f;
    private float repulseForce 		= 0.05f;
    private float randomForce		= 0.07f;
    private float ToTargetForce		= 0.06f;
    
    private float repulseDistance;
    private float detectDistance;
    
    private List<FlockBehavior> closeFlockers;
    private List<FlockBehavior> debugCloseFlockers;
    
    private Vector3 toTargetSteer;
    private Vector3 cohesionSteer;
    private Vector3 repulseSteer;
    private Vector3 randomSteer;
    private Vector3 finalSteer;
    
    public bool stopAtTarget		= true;
    public float toTargetMaxMagnitude	= 2f;
	
	private void Start ()
	{
	    closeFlockers = new List<FlockBehavior>();
	    debugCloseFlockers = new List<FlockBehavior>();

	    // Requires a SphereCollider here, as the cast yields null otherwise; radius 1.5 gives
	    // repulseDistance 1.5 and detectDistance 3.
	    var sphereCollider 	= collider as SphereCollider;
	    repulseDistance = sphereCollider.radius;
	    detectDistance = repulseDistance * 2;

	    cohesionSteer = new Vector3();
	    repulseSteer = new Vector3();
	    toTargetSteer = new Vector3();
	    finalSteer = new Vector3();
	}

	private void Update ()
	{
	    if(AttractOnly)
	        return;
	    
        for (int i = 0; i < closeFlockers.Count; i++)
        {
            CohesionSteer(out cohesionSteer, cohesionSteer, closeFlockers[i]);
            RepulseSteer(out repulseSteer, repulseSteer, closeFlockers[i].transform);
            RandomSteer(out randomSteer, randomSteer, closeFlockers[i]);
        }

	    if (targetToReach)
	        positionToReach = targetToReach.position;

	    // Arriving within repulseDistance clears the goal to Vector3.zero; with targetToReach set
	    // it is re-read next frame, so the pull stays off only while in range.
	    if (stopAtTarget && positionToReach != Vector3.zero && Vector3.Distance(transform.position, positionToReach) <= repulseDistance)
	        positionToReach = Vector3.zero;

        if (positionToReach != Vector3.zero)
            ToTargetSteer(out toTargetSteer, toTargetSteer, positionToReach);


        finalSteer = cohesionSteer + repulseSteer + randomSteer + toTargetSteer;

	    // The steer is in world space, so it is added to the position whatever the object's facing.
	    transform.position += finalSteer;

        // Reset so the fallbacks in CohesionSteer and RepulseSteer start from zero next frame;
        // finalSteer keeps this frame's total for GetFinalSteer.
        cohesionSteer = Vector3.zero;
        repulseSteer = Vector3.zero;
        randomSteer = Vector3.zero;
        toTargetSteer = Vector3.zero;
	}

    public Vector3 GetFinalSteer()
    {
        return finalSteer;
    }
    /// <summary>
    /// Pull grows with distance up to toTargetMaxMagnitude, then is scaled by ToTargetForce: 10
    /// units away with max 2 gives 2 × 0.06 = 0.12, 1 unit gives 0.06. Near a target Transform that
    /// is itself a flocker the pull is zero.
    /// </summary>
    private void ToTargetSteer(out Vector3 steerToModify, Vector3 initialSteer, Vector3 target)
    {
        var actualTarget = (target - transform.position);
        float distanceToWaypoint;
        distanceToWaypoint = Vector3.Distance(target, transform.position);
        
        actualTarget.Normalize();
        
        if (distanceToWaypoint < repulseDistance)
        {
            if (targetToReach && targetToReach.GetComponent<FlockBehavior>())
            {
                steerToModify = Vector3.zero;
                return;
            }
        }
        actualTarget = actualTarget*distanceToWaypoint;

        actualTarget = Vector3.ClampMagnitude(actualTarget, toTargetMaxMagnitude);

        actualTarget = actualTarget*ToTargetForce;

        steerToModify = actualTarget;
    }

    private void RandomSteer(out Vector3 steerToModify, Vector3 initialSteer, FlockBehavior otherFlocker)
    {	
        
        Vector3 newVector3 = Vector3.zero;
        newVector3.Normalize();
        
        newVector3 = newVector3*randomForce;

        steerToModify = newVector3;
    }

    /// <summary>
    /// Weight detectDistance / (detectDistance − d) grows as d nears detectDistance: with 3 and d
    /// 1.5, 2 × 0.01 = 0.02. Beyond 90% (2.7, weight 10) the incoming steer is returned, keeping
    /// clear of the zero denominator.
    /// </summary>
    private void CohesionSteer(out Vector3 steerToModify, Vector3 initialSteer, FlockBehavior otherFlocker)
    {
        var newVector3 = otherFlocker.transform.position - transform.position;
        newVector3.Normalize();
        newVector3 = newVector3 * (detectDistance/(detectDistance - Vector3.Distance(otherFlocker.transform.position, transform.position)));
        newVector3 = newVector3*cohesionForce;
        
        var distance = Vector3.Distance(otherFlocker.transform.position, transform.position);
        if (distance > detectDistance*0.9f)
        {
            newVector3 = initialSteer;
        }

        steerToModify = newVector3;
    }

    /// <summary>
    /// Push scales with depth inside repulseDistance: with 1.5 and d 0.5, 1.0 × 0.05 = 0.05; at or
    /// beyond it the incoming steer passes through.
    /// </summary>
    private void RepulseSteer(out Vector3 steerToModify, Vector3 initialSteer, Transform RepulsiveObject)
    {
        if (Vector3.Distance(transform.position, RepulsiveObject.position) > repulseDistance)	
        {
            steerToModify = initialSteer;
            return;
        }
        
        var newVector3 = transform.position - RepulsiveObject.position;
        newVector3.Normalize();

        newVector3 = newVector3*(repulseDistance - Vector3.Distance(RepulsiveObject.position, transform.position));

        newVector3 = newVector3*repulseForce;

        steerToModify = newVector3;
    }
    
    /// <summary>
    /// debugCloseFlockers keeps the last full list while closeFlockers starts empty for this step.
    /// </summary>
    private void FixedUpdate()
    {		
        debugCloseFlockers = closeFlockers;
        closeFlockers = new List<FlockBehavior>();
    }
    private void OnTriggerStay(Collider other)
    {
        var otherFlocker = other.GetComponent(typeof (FlockBehavior)) as FlockBehavior;
        
        if (!otherFlocker)
        {
            return;
        }

        if (!closeFlockers.Contains(otherFlocker))
        {
            closeFlockers.Add(otherFlocker);	
        }
    }
	
    private void OnDrawGizmosb()
    {			
        if (debugCloseFlockers == null)
            return;
			
        Gizmos.color = Color.white;
			
        for (int i = 0; i < debugCloseFlockers.Count; i++)
        {
        }	
			
        float rayRate = 10;

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + (cohesionSteer * rayRate)); 
			
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + (repulseSteer * rayRate)); 
			
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position, transform.position + (randomSteer * rayRate)); 

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + (finalSteer * rayRate));
    }
}
