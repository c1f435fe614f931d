/*
 * Reads input each frame and routes it to the weapon, wall-walking and look components on the same
 * object. It also drives vibration for gamepad one. Awake stores the instance in mainController so
 * other scripts can call setVibration. While HeartHolder is disabled, as during a faint or game
 * over, only the Start button is read, and it skips the game-over dialogue.
 */
using XInputDotNetPure;
using UnityEngine;

public class IBControls : MonoBehaviour {

    public static IBControls mainController;
	private WeaponCarrier weaponCarrier;
	private WallWalker wallWalker;
    private HeartHolder hearHolder;
	private MouseLook mouseLook;
	private JoystickLook joystickLook;
	
	void Awake()
	{
		mainController = this;
	}
	
	void Start()
	{
		Screen.showCursor = false;
        GamePad.SetVibration(PlayerIndex.One, 0, 0);
		weaponCarrier = this.GetComponent<WeaponCarrier>();
        wallWalker = this.GetComponent<WallWalker>();
        hearHolder = this.GetComponent<HeartHolder>();
		mouseLook = this.GetComponent<MouseLook>();
		joystickLook = this.GetComponent<JoystickLook>();
	}
	
	void Update ()
	{
        if (!hearHolder.enabled)
        {
            if (Input.GetButtonDown("Start"))
            {
                hearHolder.SkipGameOverDialogue();
            }
            return;
        }

         if (Input.GetButtonDown("Escape Key"))
         {
         	Application.Quit();
         }

		// Moving the mouse switches looking to MouseLook, and moving the right stick switches it
		// to JoystickLook.
		if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
		{
			if(mouseLook)
				mouseLook.enabled = true;
			
			if(joystickLook)
				joystickLook.enabled = false;
		}

		if (Input.GetAxis("Right Vertical") != 0 || Input.GetAxis("Right Horizontal") != 0)
        {
			if(mouseLook)
				mouseLook.enabled = false;
			
			if(joystickLook)
				joystickLook.enabled = true;
		}
		
		if (Input.GetAxis("Left Trigger") > 0 || Input.GetButton("Fire2"))
		{
            Debug.Log("FIRE3");
			if(weaponCarrier)
				weaponCarrier.wantedToAim = true;
		}
		else
		{
			if(weaponCarrier)
				weaponCarrier.wantedToAim = false;
		}
		
		// The right trigger calls Shoot every frame it is held, while Fire1 calls it once per
		// press.
		if (Input.GetAxis("Right Trigger") > 0 || Input.GetButtonDown("Fire1"))
		{
			if(weaponCarrier)
				weaponCarrier.Shoot();
		}

        if (Input.GetButtonDown("X") || Input.GetButtonDown("Space Key"))
        {
            wallWalker.WallImpulse();
        }

        
        
	}

	/// <summary>
	/// Sets both motors. With a positive duration a stop is scheduled, and isPrior cancels any
	/// pending stop so the new duration wins. A zero duration leaves the motors running until the
	/// next call.
	/// </summary>
	public void setVibration(float leftMotor, float rightMotor, float duration, bool isPrior = true)
	{
        GamePad.SetVibration(PlayerIndex.One, leftMotor, rightMotor);
        if (duration > 0)
        {
            if (isPrior)
                CancelInvoke("stopVibration");
            Invoke("stopVibration", duration);
        }
	}

    public void stopVibration()
    {
        GamePad.SetVibration(PlayerIndex.One, 0, 0);
    }
}
