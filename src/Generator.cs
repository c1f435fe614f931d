/*
 * Once delay has passed, spawns copies of model here, one per generationRate seconds until
 * numberToCreate exist, copying tuning fields onto each HeatSeeker and its FlockBehavior. With
 * waves above 1, a full batch schedules reload after timeBetweenWaves, resetting created for the
 * next wave.
 */
using UnityEngine;

public class Generator : MonoBehaviour
{
    public GameObject model;
    public float generationRate = 1;
    public float delay;
    private float currentWaiting;
    
    private float lastGenerationTime;

    public int created;
    public int numberToCreate = 1;
    public float positionChangeRate;
    public float moveWidthAroundTarget = 3f;
    public float minDistanceFromSource = 4f;
    public float absorbLifeValue;
    public float maxAngleWithTarget = 85;
    public float toTargetMaxMagnitude;
    
    public int waves =1 ;
    public float timeBetweenWaves = 15;
    
    private int currentWave = 1;
    /// <summary>
    /// Losing its renderer and collider leaves the generator an invisible point nothing touches.
    /// </summary>
    private void Start()
    {
        if(renderer)
            Destroy(renderer);

        if(collider)
            Destroy(collider);
    }
    private void Update ()
    {		
        currentWaiting += Time.deltaTime;
			
        if(currentWaiting < delay)
            return;

        lastGenerationTime += Time.deltaTime;
        if (created < numberToCreate && lastGenerationTime >= generationRate)
        {
            createHeatSeeker();
            lastGenerationTime = 0;
        }

        // currentWave rises at once, so each batch schedules one reload though created stays full
        // during the wait; waves 3 gives three batches.
        if (created == numberToCreate && currentWave < waves)
        {
            currentWave++;
            Invoke("reload",timeBetweenWaves);
        }
    }

    private void reload()
    {
        created = 0;
    }
    
    private void createHeatSeeker()
    {
        var heatSeekerObj = Instantiate(model) as GameObject;

        var heatSeeker = heatSeekerObj.GetComponent<HeatSeeker>();

        // A copy without HeatSeeker is left unconfigured and not counted in created.
        if (!heatSeeker)
            return;

        heatSeeker.positionChangeRate = positionChangeRate;
        heatSeeker.absorbLifeValue = absorbLifeValue;
        heatSeeker.GetComponent<FlockBehavior>().toTargetMaxMagnitude = toTargetMaxMagnitude;

        heatSeeker.moveWidthAroundTarget = moveWidthAroundTarget;
        heatSeeker.minDistanceFromSource = minDistanceFromSource;

        heatSeeker.maxAngleWithTarget = maxAngleWithTarget;
        
        heatSeekerObj.transform.position = transform.position;

        created++;
    }


}
