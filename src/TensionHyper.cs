using UnityEngine;

/// <summary>
/// Raises the player's tension once each time this object comes into view and is not blocked by
/// other geometry.
/// </summary>
public class TensionHyper : MonoBehaviour
{
    public float maxTensionPercentage = 0.8f;
    public float tenstionPercentageAdded = 0.4f;
    private Camera mainCamera;

    public bool onScreen;
    private bool wasAlreadyOnScreen;
    private Vector3 screenPos;

    public Vector2 toScreenCenter;

    public bool destroyRenderer;

    void Awake()
    {
        if (destroyRenderer)
        {
            Destroy(this.renderer);
        }
    }

	// Use this for initialization
	void Start () {
        mainCamera = Camera.mainCamera;
	}
	
	// Update is called once per frame
	void Update ()
    {
        screenPos = mainCamera.WorldToScreenPoint(transform.position);

        //Check if the hypersphere is on the screen
        if (screenPos.x > 0 && screenPos.x < mainCamera.pixelWidth && screenPos.y > 0 && screenPos.y < mainCamera.pixelHeight && screenPos.z > 0)
        {
            onScreen = true;
        }
        else
        {
            onScreen = false;
        }

        if (!onScreen)
            return;

        //Check if it is blocked by an object
        Vector3 toObject = this.transform.position - mainCamera.transform.position;
        RaycastHit hit;
        int layerBefore = this.gameObject.layer;
        // The object is moved to the Ghost layer for a moment so the ray mask leaves it out. Its
        // own layer is restored afterwards.
        this.gameObject.layer = LayerMask.NameToLayer("Ghost");
        int layerMask = 1 << this.gameObject.layer;
        layerMask = ~layerMask;

        // Anything the ray hits between the camera and this object counts as blocking the view.
        if (Physics.Raycast(mainCamera.transform.position, toObject, out hit,Vector3.Distance(this.transform.position, mainCamera.transform.position), layerMask) && hit.collider != this.collider)
        {
            onScreen = false;
        }

        this.gameObject.layer = layerBefore;

        //Check if it has to raise the tension
        if (!wasAlreadyOnScreen && onScreen)
        {
            RaiseTension();
        }

    }

    void LateUpdate()
    {
        wasAlreadyOnScreen = onScreen;
    }

    void RaiseTension()
    {
        HeartHolder hearHolder = mainCamera.GetComponent<HeartHolder>();

        if (hearHolder && HeartHolder.TensionPercentage < maxTensionPercentage)
        {
            // With the defaults, tension rises by 40% of its maximum while the current level is at
            // or below 40%. Between 40% and 80%, only the room left to 80% is added; 70% adds 10%.
            if (HeartHolder.TensionPercentage <= maxTensionPercentage - tenstionPercentageAdded)
                hearHolder.raiseTension(tenstionPercentageAdded * hearHolder.maximumTension);
            else
                hearHolder.raiseTension((maxTensionPercentage - HeartHolder.TensionPercentage) * hearHolder.maximumTension);
            
        }
    }
}
