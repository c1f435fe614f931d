/*
 * Waits for one collider, the main camera's unless activatorCollider is set, to enter this
 * trigger, then switches objectToActivate on after delay seconds; with UseOnce that activation
 * also destroys this object.
 */
using UnityEngine;

public class Activator : MonoBehaviour
{	
	public Collider activatorCollider;
	public GameObject objectToActivate;
	public float delay = 0;
	private bool usedOnce = false;
	public bool UseOnce = true;
	
	private void Start()
	{
	    if (!activatorCollider)
	        activatorCollider = Camera.main.collider;
	}
	private void Update () {
		
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other != activatorCollider)
		    return;
		
		if (usedOnce && UseOnce)
		    return;
		
		usedOnce = true;
        Invoke("activate",delay);
	}

    private void activate()
    {
        objectToActivate.active = true;

        if (UseOnce)
            Destroy(gameObject);
    }
}
