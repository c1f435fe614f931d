// Unity's standard assets (outside scripts): small replacements for MouseLook and FPSInputController,
// and plain stand-ins for the image effects Fisheye and BlurEffect, which only hold their values
// (drawing them is the renderer's work).
using UnityEngine;

/// <summary>Turns its object by the "Mouse X" and "Mouse Y" axes.</summary>
public class MouseLook : MonoBehaviour
{
    public float sensitivityX = 15, sensitivityY = 15, minimumY = -60, maximumY = 60;
    float rotationY;

    void Update()
    {
        rotationY = Mathf.Clamp(rotationY + Input.GetAxis("Mouse Y") * sensitivityY, minimumY, maximumY);
        transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX, 0);
    }
}

/// <summary>Walks the CharacterController by the "Horizontal" and "Vertical" axes along its facing.</summary>
public class FPSInputController : MonoBehaviour
{
    public float speed = 6;
    CharacterController controller;

    void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    void Update()
    {
        var input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        var facing = Quaternion.Euler(0, transform.localEulerAngles.y, 0);
        controller.Move(facing * Vector3.ClampMagnitude(input, 1) * speed * Time.deltaTime);
    }
}

public class Fisheye : MonoBehaviour
{
    public float strengthX = 0.05f, strengthY = 0.05f;
}

public class BlurEffect : MonoBehaviour { }
