/*
 * The first IBControls object to enter schedules GUIManager.OpenDiag for diagNumber after delay
 * seconds; activated blocks repeats during the wait, and the component removes itself after
 * running.
 */
using UnityEngine;

public class DiagLauncher : MonoBehaviour {

	public int diagNumber = -1;
	public float delay = 0;
	private bool activated = false;
	
	private void OnTriggerEnter(Collider other)
	{
		if(!other.GetComponent<IBControls>() || activated)
		    return;
		
        Invoke("launchDiag", delay);
	    activated = true;
	}

    private void launchDiag()
    {
        GUIManager.OpenDiag(diagNumber, false,false);
        Destroy(this);
    }
}
