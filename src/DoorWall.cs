/*
 * Reacts to a door wall's two trigger children: entering the outer zone makes this wall the
 * WallWalker's nearbyWall, used with impulseStrenght for its push. Entering the inner trigger with
 * a camera-bearing walker turns on its BlurEffect and makes the wall translucent; leaving undoes
 * that and ends wall walking.
 */
using UnityEngine;


public class DoorWall : MonoBehaviour
{
    private float fadeSpeed = 0.2f;
    
    public float impulseStrenght = 10;

    void FadeAway(bool active)
    {
        var renderer = GetComponentInChildren<Renderer>();
        var color = renderer.material.GetColor("_Color");
        // Only alpha changes, 0.2 inside and 1 otherwise; the colour channels are kept.
        renderer.material.SetColor("_Color",new Color(color.r, color.g, color.b, active?0.2f:1));
    }
    

    void OnChildTriggerZoneEnter(Collider other)
    {
        var wallWalker = other.GetComponent<WallWalker>();
        if(wallWalker)
            wallWalker.nearbyWall = this;
    }

    void OnChildTriggerZoneExit(Collider other)
    {
        var wallWalker = other.GetComponent<WallWalker>();
        // Cleared only while still pointing here, so leaving this zone never wipes another wall
        // set since.
        if(wallWalker && wallWalker.nearbyWall == this)
            wallWalker.nearbyWall = null;
    }
    private void OnChildTriggerEnter(Collider other)
    {
        var wallWalker = other.GetComponent<WallWalker>();
        if(!wallWalker || !wallWalker.camera)
            return;

        BlurEffect blurEffect = wallWalker.GetComponent<BlurEffect>();
        blurEffect.enabled = true;
        FadeAway(true);
    }
    
    private void OnChildTriggerExit(Collider other)
    {
        var wallWalker = other.GetComponent<WallWalker>();
        if (!wallWalker)
            return;
    
        if(wallWalker.camera)
        {
            BlurEffect blurEffect = wallWalker.GetComponent<BlurEffect>();
            blurEffect.enabled = false;
            FadeAway(false);
        }

        // Called even without a camera, so any walker leaving the inner trigger stops walking.
        wallWalker.DeactivateWallWalking();
    }
}
