/*
 * Covers the screen with an instant full camera fade in Awake. It then fades back in at Start or,
 * when FadeInline is set, once the dialogue reaches that line. It can also open the first dialogue
 * after a delay.
 */
using UnityEngine;

public class LevelStart : MonoBehaviour {

    public bool fadeIn = true;
    public iTween.EaseType fadeEaseType = iTween.EaseType.linear;
    public float fadeTime = 3f;
    public float fadeDelay = 1f;
    public float dialogueStartDelay = 1f;
    public bool dialogueAtStart = false;
    public int FadeInline;

	void Awake () {
        iTween.CameraFadeAdd();
        iTween.CameraFadeTo(1,0);
	}
	
	void Start () {

        if(dialogueAtStart)
            Invoke("launchDialogue", dialogueStartDelay);

        if(FadeInline == 0 || !fadeIn)
            iTween.CameraFadeTo(iTween.Hash("amount", 0f, "time", fadeIn ? fadeTime : 0f, "easeType", fadeEaseType, "delay", fadeIn ? fadeDelay : 0f));
    }
	
	void Update () {
        // With FadeInline nonzero, the fade waits until GUIManager's current line equals it. It
        // then runs once, and the component disables itself.
        if (FadeInline != 0 && GUIManager.GetLine() == FadeInline)
        {
            iTween.CameraFadeTo(iTween.Hash("amount", 0f, "time", fadeIn ? fadeTime : 0f, "easeType", fadeEaseType, "delay", fadeIn ? fadeDelay : 0f));
            this.enabled = false;
        }
	}

    void launchDialogue()
    {
        GUIManager.OpenDiag();
    }
}
