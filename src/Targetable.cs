/*
 * Each frame tests whether this object is visible to the main camera and, if so, stores its offset
 * from screen centre and adds itself to the WeaponCarrier's target list. Hit forwards damage to
 * Destroyable and, for a heat source, stops targeting and activates heat.
 */
using UnityEngine;

public class Targetable : MonoBehaviour {

    private Camera mainCamera;
    private WeaponCarrier weaponCarrier;
    private Destroyable destroyable;
    private HeatSource heatSource;
    
    public bool onScreen;
    
    public Vector3 screenPos;
    
    public Vector2 toScreenCenter;
    
    // Use this for initialization
	void Start () {
	    mainCamera = Camera.mainCamera;
        weaponCarrier = mainCamera.GetComponent<WeaponCarrier>();
        destroyable = GetComponent<Destroyable>();
        heatSource = GetComponent<HeatSource>();
	}
	
	// Update is called once per frame
	void Update ()
    {
	    screenPos = mainCamera.WorldToScreenPoint(transform.position);
        
        // Inside the pixel rectangle with positive depth, that is, in front of the camera.
        if (screenPos.x  > 0 &&
            screenPos.x < mainCamera.pixelWidth &&
            screenPos.y > 0 &&
            screenPos.y < mainCamera.pixelHeight && 
            screenPos.z > 0)
        {
            onScreen = true;
        }
        else
        {
            onScreen = false;
        }
        
        if (!onScreen)
            return;
        
        var cameraDirection = (transform.position - mainCamera.transform.position);

        RaycastHit hit;

        // Moved to Ghost with that layer masked out, so the ray hits only colliders in front of
        // it; the layer is restored after.
        int layerNumber = gameObject.layer;
        gameObject.layer = LayerMask.NameToLayer("Ghost");

        var layerMask = 1 << gameObject.layer;
        layerMask = ~layerMask;

        if (Physics.Raycast(mainCamera.transform.position, cameraDirection, out hit, Vector3.Distance(transform.position,mainCamera.transform.position), layerMask))
        {
            if (hit.collider != collider)
            {
                onScreen = false;
            }
        }

        gameObject.layer = layerNumber;

        if (!onScreen)
            return;
        
        // Pixel offset from centre: on 1920×1080, position (1060, 500) gives (100, −40).
        toScreenCenter = new Vector2(screenPos.x - mainCamera.pixelWidth/2,screenPos.y - mainCamera.pixelHeight/2);
        
        var targetList = weaponCarrier.GetTargetsOnScreen();
        
        if (!targetList.Contains(this))
            targetList.Add(this);
	}

    public void Hit(float damages)
    {
        if (destroyable)
            destroyable.Hit(damages);

        if (heatSource)
        {
            // Disabled so Update stops listing it.
            GetComponent<Targetable>().enabled = false;
            heatSource.activateHeat();
        }
    }
}
