/*
 * Each frame picks the hottest HeatSource, nearer on ties, turns toward it, and when close with a
 * clear line raises its HeartHolder's tension at most once per raiseTensionRate seconds. It gives
 * FlockBehavior a new positionToReach near the source when the source moves over 5 units or
 * positionChangeRate seconds pass.
 */
using UnityEngine;

public class HeatSeeker : MonoBehaviour
{
    private HeatSource hottestSource;

    private FlockBehavior flockBehavior;
    private Vector3 lastSourcePosition;

    private float lastChangePositionTime;
    private float lastRaiseTensionTime;

    public float moveWidthAroundTarget = 3f;
    public float minDistanceFromSource = 4f;

    private bool changePosition= true;
    public float positionChangeRate= 1.5f;

    private float absorbLifeDistance = 10f;
    public float absorbLifeValue = 1f;
    private float raiseTensionRate = 1f;
    
    public float maxAngleWithTarget = 85;
    
    private void Start ()
    {
        flockBehavior = GetComponent<FlockBehavior>();
        lastSourcePosition = new Vector3();
    }
    
    private void Update ()
    {
        lastRaiseTensionTime += Time.deltaTime;
        
        if(HeatSource.AllHeatSources != null)
            HeatSource.AllHeatSources.ForEach(findHottestSource);
        
        if (!hottestSource)
            return;
        
        iTween.LookUpdate(gameObject,hottestSource.transform.position,10);
        
        lastChangePositionTime += Time.deltaTime;

        // The ray skips the Player layer; any other collider between seeker and source blocks the
        // raise, and the timer keeps growing until one succeeds.
        int playerLayer = LayerMask.NameToLayer("Player");
	    int layerMask = 1 << playerLayer;
	    layerMask = ~layerMask;
        if (lastRaiseTensionTime > raiseTensionRate &&
            Vector3.Distance(transform.position, hottestSource.transform.position) < absorbLifeDistance &&
            !Physics.Raycast(transform.position, hottestSource.transform.position - transform.position,Vector3.Distance(transform.position, hottestSource.transform.position),layerMask))
            raiseTargetTension();
        
        
        changePosition = false;
        if (Vector3.Distance(hottestSource.transform.position, lastSourcePosition) > 5 || lastChangePositionTime > positionChangeRate)
        {
            changePosition = true;
        }
        
        if (!changePosition)
            return;
        
        if (flockBehavior)
            flockBehavior.positionToReach = getPositionAroundHottestSource();
        
        lastChangePositionTime = 0;

        lastSourcePosition = hottestSource.transform.position;
    }

    private void raiseTargetTension()
    {
        var heartHolder = hottestSource.GetComponent<HeartHolder>();
        if (!heartHolder)
            return;

        heartHolder.raiseTension(absorbLifeValue);
        lastRaiseTensionTime = 0;

    }
    
    /// <summary>
    /// hottestSource persists between frames, so each scan starts from the last pick; a destroyed
    /// source tests false and is replaced.
    /// </summary>
    private void findHottestSource(HeatSource heatSource)
    {
        if (!hottestSource || heatSource.heatLevel > hottestSource.heatLevel)
        {
            hottestSource = heatSource;
        }
        else if (heatSource.heatLevel == hottestSource.heatLevel && Vector3.Distance(heatSource.transform.position,transform.position) < Vector3.Distance(hottestSource.transform.position,transform.position))
        {
            hottestSource = heatSource;
        }
    }

    /// <summary>
    /// Tries up to 100 random points, each pushed out by minDistanceFromSource along its own
    /// direction, so width 3 and minimum 4 give 4 to 7 units from the source. Points are rejected
    /// if a collider lies on the seeker's straight path, or if their direction from the source is
    /// within maxAngleWithTarget of up: with 85, only points at most 5 degrees above the source's
    /// level pass. On total failure it returns Vector3.zero, the no-goal value.
    /// </summary>
    private Vector3 getPositionAroundHottestSource()
    {
        Vector3 randomPosition = new Vector3();
        Vector3 finalPosition = new Vector3();
        int i = 100;
        do
        {
            randomPosition = Random.insideUnitSphere*moveWidthAroundTarget;
            finalPosition = hottestSource.transform.position + randomPosition + randomPosition.normalized*minDistanceFromSource;
                
            if (Physics.Raycast(transform.position, finalPosition - transform.position,Vector3.Distance(transform.position, finalPosition)))
                continue;
            
            if (Vector3.Angle(Vector3.up , finalPosition - hottestSource.transform.position) < maxAngleWithTarget)
                continue;
            break;

        } while (--i > 0);
        
        // i reaches 0 only when the hundredth try also failed; a success breaks with i at 1 or
        // more.
        if(i == 0)
            finalPosition = Vector3.zero;
        
        Debug.DrawLine(transform.position, transform.position + (Vector3.up*10));
        Debug.DrawLine(transform.position, transform.position + (finalPosition));
        
        return finalPosition;
    }
}
