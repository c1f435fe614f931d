/*
 * Carries the player through a door wall. WallImpulse turns off collisions between the walker's
 * layer and Door Wall, launches an invisible rigidbody cube away from the walker's side of
 * nearbyWall, and Update drags the CharacterController after it. DeactivateWallWalking, called by
 * DoorWall, restores collisions, enables FPSInputController and may raise tension; following ends
 * once the cube nearly stops.
 */
using UnityEngine;

public class WallWalker : MonoBehaviour
{
    private bool isWallImpulsed;
    
    public DoorWall nearbyWall;
    
    private LayerMask wallLayer;
    private LayerMask walkerLayer;

    private CharacterController controller;
    private MonoBehaviour fpsInputController;

    private GameObject projectile;

    private bool stopImpulse = false;
    
    public AudioClip argh01;
    public AudioClip argh02;
    public AudioClip argh03;
    
    void Start()
    {
        wallLayer = LayerMask.NameToLayer("Door Wall");
        walkerLayer = gameObject.layer;
        controller = GetComponent<CharacterController>();
        fpsInputController = (MonoBehaviour)GetComponent("FPSInputController");
    }
    
    void Update () 
    {
        if (!isWallImpulsed)
            return;
        
        // Moving through the CharacterController keeps collisions with everything but door walls.
        controller.Move(projectile.transform.position - transform.position);

        if (stopImpulse && Vector3.Magnitude(projectile.rigidbody.velocity) < 0.001f)
        {
            isWallImpulsed = false;
            Destroy(projectile);
            stopImpulse = false;
        }
    }

    public void WallImpulse()
    {
        if(!nearbyWall)
            return;

        if(isWallImpulsed)
            return;

        // Applies to every object on the two layers, not only this walker.
        Physics.IgnoreLayerCollision(walkerLayer, wallLayer, true);
        projectile = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Destroy(projectile.renderer);
        
        projectile.transform.forward = nearbyWall.transform.forward * -1;

        // Sharing the walker's layer lets the cube pass the wall too.
        projectile.layer = walkerLayer;

        var rigidbody = projectile.AddComponent<Rigidbody>();
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;
        rigidbody.transform.position = transform.position;
        rigidbody.constraints = RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationZ|RigidbodyConstraints.FreezeRotationY;
        rigidbody.drag = 1;
        
        var impulseDirection = new Vector3();
        
        // Positive local z means the walker is on the forward side, so it is pushed along
        // −forward, through the wall.
        if (nearbyWall.transform.InverseTransformPoint(transform.position).z > 0)
        {
            impulseDirection = nearbyWall.transform.forward * -1;
        }
        else
        {
            impulseDirection = nearbyWall.transform.forward;
        }
            
        
        rigidbody.AddForce(impulseDirection * nearbyWall.impulseStrenght,ForceMode.Impulse);
        
        isWallImpulsed = true;
        playSound();
    }
    
    public void DeactivateWallWalking()
    {
        Physics.IgnoreLayerCollision(walkerLayer,wallLayer,false);
        fpsInputController.enabled = true;
        stopImpulse = true;
        
        var heartHolder = GetComponent<HeartHolder>();

        var minMaxDiff = 0.4f;
        var timewallCost = 1;
        // The else pairs with the inner if: with maximumTension 100, TensionPercentage 0.25 raises
        // 40, 0.7 raises 30, and 1 or more raises nothing.
        if(heartHolder && HeartHolder.TensionPercentage < timewallCost)
            if(HeartHolder.TensionPercentage <= minMaxDiff)
                heartHolder.raiseTension(minMaxDiff * heartHolder.maximumTension);
            else
                heartHolder.raiseTension(Mathf.Abs(HeartHolder.TensionPercentage - minMaxDiff) * heartHolder.maximumTension);
    }
    
    void playSound()
    {
        AudioClip clickClip = null;

        // Random.value can be 1, so 2.99 keeps the floor within 0 to 2.
        int random = (int) Mathf.Floor(Random.value*2.99f);
        switch (random)
        {
            case 0:
                clickClip = argh01;
                break;
            case 1:
                clickClip = argh02;
                break;
            case 2:
                clickClip = argh03;
                break;

        }
        GetComponent<AudioSource>().PlayOneShot(clickClip, 0.2f);
    }
}
