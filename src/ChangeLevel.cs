/*
 * When an object with IBControls enters, optionally fades the camera out, waits, then loads
 * levelName; the static isChangingLevel is raised for the wait and reset by any ChangeLevel's
 * Start.
 */
using UnityEngine;
using System.Collections;

public class ChangeLevel : MonoBehaviour {

	public string levelName;
	public static bool isChangingLevel = false;
	public float delayAfterFadeOut = 0;
	
	public bool fadeOut = true;
	public float fadeSpeed = 3;

	void Start () {
		isChangingLevel = false;
	}
	
	void OnTriggerEnter(Collider other){
		if(!other.GetComponent<IBControls>())
			return;
		
		StartCoroutine(changeLevelCoroutine());
		isChangingLevel = true;
	}
	
	IEnumerator changeLevelCoroutine(){
		
		if(fadeOut)
		{
			iTween.CameraFadeAdd();
			
			iTween.CameraFadeTo(1,fadeSpeed);
		}
		
		// fadeSpeed is passed as the fade's time, so this wait lasts as long as the fade, or
		// nothing without fadeOut.
		yield return new WaitForSeconds(fadeOut?fadeSpeed:0);

		yield return new WaitForSeconds(delayAfterFadeOut);
		
		Application.LoadLevel(levelName);
	}
}
