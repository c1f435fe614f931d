/*
 * A gun that equips itself when GUIManager reports equipingDiag and equipingLine. Once equipped,
 * an invisible marker parented to the main camera holds the wanted pose at gapVector, the idle or
 * aim offset; the gun rides with the camera while the carrier moves and otherwise slides toward
 * the marker, facing the target when aiming. Shoot is limited by fireRate, damages the target,
 * plays one of three animations and raises the carrier's tension while it is low.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    private float idle_x_gap = 0.18f;
    private float idle_y_gap = -0.13f;
    private float idle_z_gap = 0.3f;
    
    private float aim_x_gap = 0.06f;
    private float aim_y_gap = -0.06f;
    private float aim_z_gap = 0.24f;
    
    private Vector3 gapVector;
    
    private float placementSpeed = 0.5f;
    private float fireRate = 0.6f;
    private float damages = 1f;

    private float lastShootTime = 0f;

    private State currentState;
    private GameObject targetPosition;
    
    private Targetable target;
    private CharacterController carrierController;
    

    public bool isEquiped = false;

    private HeartHolder carrierHeartHolder;

    public int equipingDiag = -1;
    public int equipingLine = -1;

    private enum State{Aiming, Idling};

    private Animation child_animation;

    private AnimationState shootState_01;
    private AnimationState shootState_02;
    private AnimationState shootState_03;

    void Awake()
    {
        // Only the marker's transform is used, so its renderer and collider go.
        targetPosition = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Destroy(targetPosition.renderer);
        Destroy(targetPosition.collider);

        // GetComponentsInChildren includes this object; at least one Animation must exist for
        // index 0.
        child_animation = GetComponentsInChildren<Animation>()[0];

        shootState_01 = child_animation["shoot_01"];
        shootState_02 = child_animation["shoot_02"];
        shootState_03 = child_animation["shoot_03"];
    }

    // Update is called once per frame
    void Update ()
    {
        if (!isEquiped)
        {
            print("diag " + GUIManager.GetDiag() + " line " + GUIManager.GetLine());
            if (GUIManager.GetDiag() == equipingDiag && GUIManager.GetLine() == equipingLine)
            {
                Camera.mainCamera.GetComponent<WeaponCarrier>().Equip(this);
            }
        }

        if(!carrierController)
            return;
        
        if(!isEquiped)
            return;

        // Re-applied each frame because Aim and Idle swap gapVector.
        targetPosition.transform.localPosition = gapVector;

        if (carrierController.velocity != Vector3.zero)
        {
            transform.parent = Camera.mainCamera.transform;
        }
        else
        {
            transform.parent = null;
            // t 0.5 covers half the remaining gap each frame, 0.1 after Aim a tenth, so the
            // approach depends on frame rate.
            transform.position=Vector3.Slerp(transform.position,targetPosition.transform.position,placementSpeed);
        }
        
        switch (currentState)
        {
            case State.Aiming:
                iTween.LookUpdate(gameObject, target.transform.position, 10);
                break;
            case State.Idling:
                iTween.RotateUpdate(gameObject, targetPosition.transform.rotation.eulerAngles, 2);
                break;
        }

        lastShootTime += Time.deltaTime;
    }

    /// <summary>
    /// Idle runs before the marker is placed so gapVector holds the idle offset when the gun snaps
    /// to it.
    /// </summary>
    public void Equip(WeaponCarrier carrier)
    {
        targetPosition.transform.rotation = Camera.mainCamera.transform.rotation;
        targetPosition.transform.parent = Camera.mainCamera.transform;
        Idle();

        targetPosition.transform.localPosition = gapVector;
        transform.position = targetPosition.transform.position;
        transform.rotation = targetPosition.transform.rotation;
        
        carrierController = carrier.GetComponent<CharacterController>();
        carrierHeartHolder = carrier.GetComponent<HeartHolder>();
        placementSpeed = 0.5f;
        isEquiped = true;
    }

    public void Unequip()
    {
        isEquiped = false;
        transform.parent = null;
        // A rigidbody lets the dropped gun fall, with continuous dynamic detection for fast
        // movement.
        gameObject.AddComponent<Rigidbody>();
        this.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }
    public void Aim(Targetable newTarget)
    {
        gapVector = new Vector3(aim_x_gap,aim_y_gap,aim_z_gap);
        currentState = State.Aiming;
        target = newTarget;
        placementSpeed = 0.1f;
    }

    public void Idle()
    {        
        gapVector = new Vector3(idle_x_gap,idle_y_gap,idle_z_gap);
        currentState = State.Idling;
    }

    public void Shoot(Targetable target)
    {
        // lastShootTime only grows in Update while equipped.
        if (lastShootTime < fireRate)
            return;

        if(target)
            target.Hit(damages);

        lastShootTime = 0f;
        var animationState = shootState_01;
        int random = (int) Mathf.Floor(Random.value*2.99f);
        switch (random)
        {
                case 0:
                animationState = shootState_01;
                break;
                case 1:
                animationState = shootState_02;
                break;
                case 2:
                animationState = shootState_03;
                break;
                      
        }

        // Longer clips are sped to end within fireRate: length 1.2 gives speed 2, lasting 0.6 s;
        // shorter ones play normally.
        if (animationState.length > fireRate)
        {
            animationState.speed = animationState.length/fireRate;
        }
        else
        {
            animationState.speed = 1;
        }

        child_animation.CrossFade(animationState.name,0.1f);
        child_animation.SendMessage("Shoot");

        // Only the last shot's timer survives, so idle resumes one second after a burst ends.
        CancelInvoke("IdleAnimation");
        Invoke("IdleAnimation", 1);
        
        // Below 0.4 each shot adds 5% of maximumTension.
        if (HeartHolder.TensionPercentage < 0.4)
        {
            carrierHeartHolder.raiseTension(carrierHeartHolder.maximumTension * 0.05f);
        }
        
        IBControls.mainController.setVibration(0.1f,0.3f,0.1f,true);
    }

    void IdleAnimation()
    {
        child_animation.CrossFade("idle");
    }
}
