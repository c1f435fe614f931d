/*
 * Rotates the object from the right stick: the horizontal axis turns yaw, and the vertical axis
 * adds to a pitch clamped between minimumY and maximumY.
 */
using UnityEngine;

public class JoystickLook : MonoBehaviour {
	public float sensitivityX = 2f;
	public float sensitivityY = 2f;
	public float minimumX = -360f;
	public float maximumX = 360f;
	public float minimumY = -60f;
    public float maximumY = 60F;
    public bool invertY;
	float rotationY = 0f;
	public enum RotationAxes { JoystickXAndY, JoystickX, JoystickY }
	public RotationAxes axes = RotationAxes.JoystickXAndY;

	void Update ()
	{
        // Forces the sign of sensitivityY every frame: negative unless invertY is set, positive
        // when it is. For example, 2 with invertY false becomes −2.
        if ((!invertY && sensitivityY > 0) || (invertY && sensitivityY < 0))
            sensitivityY = sensitivityY * -1;

		if (axes == RotationAxes.JoystickXAndY)
		{
			float rotationX = transform.localEulerAngles.y + Input.GetAxis("Right Horizontal") * sensitivityX;
			
			rotationY += Input.GetAxis("Right Vertical") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
        
			// Pitch is kept in rotationY and applied negated, while yaw is read back from the
			// current angles and added to.
			transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
		}
		else if (axes == RotationAxes.JoystickX)
		{
			transform.Rotate(0, Input.GetAxis("Right Horizontal") * sensitivityX, 0);
		}
		else
		{
			rotationY += Input.GetAxis("Right Vertical") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
		}
	}

	void Start ()
	{
		// Frozen rotation keeps physics from fighting the scripted turning.
		if (rigidbody)
			rigidbody.freezeRotation = true;
		
	}
}
