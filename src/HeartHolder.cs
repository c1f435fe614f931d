/*
 * Models the player's tension as a heartbeat. Update lowers tension by the restoration rate,
 * derives TensionPercentage, and uses it to set the heart rate and strength that playerFeedbacks
 * turns into vibration and beat sounds. Above 90% tension the Faint coroutine runs: it disables
 * control and fades out, then either WakeUp restores the player or, after maxFaint faints,
 * GameOver reloads the level. raiseTension adds tension, zeroes the restoration rate so it eases
 * back to normal, and starts a fisheye pulse. On the last level, LastLevel runs a scripted climb
 * to maximum tension.
 */
using UnityEngine;
using System.Collections;
using XInputDotNetPure;
public class HeartHolder : MonoBehaviour {

    public float tension;
    public float maximumTension = 10;
    private float tensionRestorationRate = 1;
    private float normalRestorationRate = 1;

    private IBControls iBcontrols;


    private float normalHeartRate = 0.9f;
    private float maximumHeartRate = 0.55f;
    private float heartRate;
    private float lastHeartBeat;
    /// <summary>
    /// Static so HeatSource and TensionHyper can read the tension fraction, from 0 to 1, without a
    /// reference.
    /// </summary>
    public static float TensionPercentage;
    private float maximulHeartStrength = 0.5f;
    private float normalheartStrength = 0.05f;


    private float heartStrength;

    public bool invulnerable;
    private int timeFainted = 0;
    public int maxFaint;
    private float timeBeforeHeartAttack = 10;
    private AudioSource audioSource;
    public AudioClip beatSound;
    private bool almostFainting;

    public int lineToStartLastLevelRoutine = 17;
    public bool isTheLastLevel = false;
    private bool startLastLevelRoutine = false;
    private float timeAtMax;
    public Texture2D whiteScreen;

    private float fishStrenthX;
    private float fishStrenthY;
    private float maxfishStrenthX = 0.1f;
    private float maxfishStrenthY = 0.1f;
    private float fishSpeed = 0.1f;
    private bool increaseFishEye;

    private float timeSinceStart;
    Fisheye fishEye;

	// Use this for initialization
	void Start () {

        iBcontrols = this.GetComponent<IBControls>();
        audioSource = this.GetComponent<AudioSource>();
        tension = 0;
        heartRate = normalHeartRate;
        heartStrength = normalheartStrength;
        tensionRestorationRate = normalRestorationRate;

        fishEye = this.GetComponent<Fisheye>();
	}
	
	// Update is called once per frame
	void Update () {

        if (!iBcontrols)
            return;

        //We have to take care of the restoration rate of the tension (make it slow speed by speed)
        tensionRestorationRate = Mathf.Lerp(tensionRestorationRate, normalRestorationRate, 0.001f);

        //The time spent
        tension = tension - Time.deltaTime * tensionRestorationRate;    
        tension = Mathf.Clamp(tension, 0, maximumTension);
        TensionPercentage = tension / maximumTension;
        

        // With maximumTension 10 and tension 4, the fraction is 0.4. heartRate is then 0.9 + 0.4 ×
        // (0.55 − 0.9) = 0.76 s between beats, and heartStrength is 0.05 + 0.4 × 0.45 = 0.23.
        float heartRateDifference = maximumHeartRate - normalHeartRate;
        float heartStrenghtDifference = maximulHeartStrength - normalheartStrength;
        heartRate = normalHeartRate + TensionPercentage * heartRateDifference;
        heartStrength = normalheartStrength + TensionPercentage * heartStrenghtDifference;

        if(isTheLastLevel)
            LastLevel();

        playerFeedbacks();

        // almostFainting stops the coroutine from restarting every frame. Falling to 90% or below
        // stops it by name before it completes.
        if (TensionPercentage > 0.9f && !invulnerable && !almostFainting)
        { 
            almostFainting = true;
            StartCoroutine("Faint");
        }
        else
        {
            if (TensionPercentage <= 0.9f)
            {
                StopCoroutine("Faint");
                almostFainting = false;
            }
        }

        // After raiseTension, the fisheye eases toward its maximum and clears increaseFishEye once
        // X is within 1%, then eases back toward zero.
        if (increaseFishEye)
        {
            fishStrenthX = Mathf.Lerp(fishStrenthX, maxfishStrenthX, fishSpeed);
            fishStrenthY = Mathf.Lerp(fishStrenthY, maxfishStrenthY, fishSpeed);

            if (fishStrenthX > 0.99 * maxfishStrenthX)
            {
                fishStrenthX = maxfishStrenthX;
                increaseFishEye = false;
            }
            if (fishStrenthY > 0.99 * maxfishStrenthY)
                fishStrenthY = maxfishStrenthY;
        }
        else
        {
            fishStrenthX = Mathf.Lerp(fishStrenthX, 0f, fishSpeed);
            fishStrenthY = Mathf.Lerp(fishStrenthY, 0f, fishSpeed);

            if (fishStrenthX < 0.01)
                fishStrenthX = 0;
            if (fishStrenthY < 0.01)
                fishStrenthY = 0;
        }

        fishEye.strengthX = fishStrenthX;
        fishEye.strengthY = fishStrenthY;
	
	}

    void playerFeedbacks()
    {
        lastHeartBeat += Time.deltaTime;
        // A beat comes when the accumulated time reaches heartRate, which shrinks as tension
        // rises. Each beat vibrates both motors for 0.15 s and plays at volume TensionPercentage +
        // 0.2.
        if (lastHeartBeat >= heartRate)
        {
            IBControls.mainController.setVibration(heartStrength, heartStrength, 0.15f);
            audioSource.PlayOneShot(beatSound, TensionPercentage+0.2f);
            lastHeartBeat = 0;
        }
    }


    void LastLevel()
    {
        // The routine starts when dialogue 0 reaches line lineToStartLastLevelRoutine. It then
        // stays on, since nothing resets startLastLevelRoutine.
        if (GUIManager.GetDiag() == 0 && GUIManager.GetLine() == lineToStartLastLevelRoutine)
        {
            startLastLevelRoutine = true;
        }

        if (!startLastLevelRoutine)
            return;

        timeSinceStart += Time.deltaTime;

        // Until tension has spent 10 seconds at 90% or more, restoration is held at zero and
        // tension closes 0.05% of its gap to maximum each frame.
        if (timeAtMax < 10)
        {
            tensionRestorationRate = 0;
            tension = Mathf.Lerp(tension, maximumTension, 0.0005f);
        }

        TensionPercentage = tension/maximumTension;
        if (TensionPercentage >= 0.9f)
            timeAtMax += Time.deltaTime;

        // This branch runs only when FPSInputController is already disabled and at least 5 seconds
        // have passed since the routine began.
        if (!((MonoBehaviour)this.GetComponent("FPSInputController")).enabled && timeSinceStart >= 5)
        {
            iBcontrols.enabled = false;
            this.enabled = false;
            ((MonoBehaviour)this.GetComponent("FPSInputController")).enabled = false;

            fadeToWhite();
        }

        // After 10 seconds near maximum, restoration becomes 4, so tension falls. Once it is below
        // full, control is disabled, the screen fades to white and dialogue 3 opens. Disabling
        // this component stops Update, so this happens once.
        if (timeAtMax >= 10 && ChangeLevel.isChangingLevel == false)
        {
            tensionRestorationRate = 4;
            if(TensionPercentage < 1)
            {
                iBcontrols.enabled = false;
                this.enabled = false;
                ((MonoBehaviour)this.GetComponent("FPSInputController")).enabled = false;

                fadeToWhite();
                GUIManager.OpenDiag(3);
            }
        }
    }

    void fadeToWhite()
    {
        iTween.CameraFadeAdd();
        iTween.CameraFadeSwap(iTween.CameraTexture(Color.white));
        iTween.CameraFadeTo(1, 10);
    }

    IEnumerator Faint()
    {
        // Waits two thirds of timeBeforeHeartAttack (about 6.7 s with 10) before opening the faint
        // dialogue, then the remaining third before the collapse.
        yield return new WaitForSeconds(timeBeforeHeartAttack*2/3);
        GUIManager.OpenDiag(-1, false, true);
        yield return new WaitForSeconds(timeBeforeHeartAttack * 1/3);
        this.GetComponent<JoystickLook>().enabled = false;
        this.enabled = false;
        this.GetComponent<WeaponCarrier>().Unequip();
        ((MonoBehaviour)this.GetComponent("FPSInputController")).enabled = false;
        // Shrinks the character controller so the view drops toward the ground. WakeUp restores
        // radius 0.5 and height 2.
        this.GetComponent<CharacterController>().radius = 0.01f;
        this.GetComponent<CharacterController>().height = 0.01f;
        yield return new WaitForSeconds(1);
        iTween.CameraFadeAdd();
        iTween.CameraFadeTo(1, 3);
        this.GetComponent<HeatSource>().heatLevel = 0;
        timeFainted = timeFainted + 1;
        yield return new WaitForSeconds(5);
        // Wakes the player while faints remain. Otherwise GameOver runs only if almostFainting is
        // still set.
        if (timeFainted < maxFaint)
        {
            WakeUp();
        }
        else
        {
            if (almostFainting)
            {
                GameOver();
            }
        }
    }

    void WakeUp()
    {
        ((MonoBehaviour)this.GetComponent("FPSInputController")).enabled = true;
        this.GetComponent<JoystickLook>().enabled = true;
        this.enabled = true;
        this.GetComponent<CharacterController>().radius = 0.5f;
        this.GetComponent<CharacterController>().height = 2;
        transform.position = transform.position + Vector3.up * this.GetComponent<CharacterController>().height;

        this.GetComponent<HeatSource>().heatLevel = this.GetComponent<HeatSource>().maximumHeatLevel;
        tension = 0;
        iTween.CameraFadeAdd();
        iTween.CameraFadeTo(0, 3);
    }

    void GameOver()
    {
        GUIManager.OpenDiag(-1,true);
        Debug.Log("Invoke " + Time.time);
        // ReloadLevel runs 12 seconds later unless SkipGameOverDialogue cancels it and reschedules
        // it for 2 seconds.
        Invoke("ReloadLevel", 12);
    }

    public void SkipGameOverDialogue()
    {
        CancelInvoke("ReloadLevel");
        GUIManager.CloseDiag();
        Invoke("ReloadLevel", 2);
    }

    void ReloadLevel()
    {
        Debug.Log("Reload " + Time.time );
        Application.LoadLevel(Application.loadedLevelName);
    }


    public void raiseTension(float amount)
    {
        // raiseTension does not clamp tension; the next Update clamps it to the range from 0 to
        // maximumTension.
        tension = tension + amount;
        tensionRestorationRate = 0;

        increaseFishEye = true;
    }

}
