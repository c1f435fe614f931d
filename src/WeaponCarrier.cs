/*
 * Each frame, this component picks the on-screen target nearest the screen center and drives the
 * equipped weapon's aiming and shooting at it. LateUpdate reads the targets gathered in
 * targetsOnScreen, chooses closestTarget and tells the weapon to Aim or Idle. It then starts a new
 * list. The next Update uses that same target to size and color a pulsing aiming sphere. Equip
 * must run before any aiming, because it creates the aiming sphere and the gray optimal sphere
 * that the other methods use.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponCarrier : MonoBehaviour {

	public 	Weapon equipedWeapon;
	
	private Targetable closestTarget;
	private Targetable debugTarget;

	public 	GameObject AimingSphere;
	private GameObject aimingSphere;
	
	private GameObject optimalSphere;

	public 	float aimingSphereSize;
	private float aimingSphereMinSize = 0.4f;
	private float aimingSphereMaxSize = 4f;
	
	private float aimingTargetSize;

	public  float reachTargetSizeSpeed;
	private float maxReachTargetSpeed = 10f;
	private float minReachTargetSpeed = 5f;

	/// <summary>
	/// The optimal sphere's scale is aimingSphereMinSize times this value: 0.4 * 3 = 1.2 on every
	/// axis.
	/// </summary>
	private float optimalSizeMultiplier = 3f;
	
	private float optimalAimingDistance = 8f;
	private float worstAimingDistance = 30f;

	private HeartHolder heart;

	public bool wantedToAim;

	/// <summary>
	/// Entries get in only through the reference returned by GetTargetsOnScreen. LateUpdate
	/// replaces the list each frame, so a caller must fetch it again every frame.
	/// </summary>
	private List<Targetable> targetsOnScreen = new List<Targetable>();

	private Targetable lastTarget;

	private float myTime;
	
	// Use this for initialization
	void Start () {

		// This equips a weapon assigned in the inspector, so the spheres exist before LateUpdate
		// uses them.
		if(equipedWeapon){
			Equip(equipedWeapon);
		}

		heart = GetComponent<HeartHolder>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!wantedToAim) return;
		if(!aimingSphere) return;
		// Update runs before LateUpdate, so this is the target chosen in the previous frame's
		// LateUpdate.
		if(!closestTarget) return;
		
		AimingMode3();

		optimalSphere.transform.position = closestTarget.transform.position;
		
		aimingSphere.transform.position = closestTarget.transform.position;
		aimingSphere.transform.localScale = new Vector3(aimingSphereSize, aimingSphereSize, aimingSphereSize);
		
		lastTarget = closestTarget;
	}
	
	void AimingMode3()
	{
		// The speed rises with tension: a tension of 0 gives 5 and a tension of 1 gives 10.
		reachTargetSizeSpeed = minReachTargetSpeed + HeartHolder.TensionPercentage * (maxReachTargetSpeed - minReachTargetSpeed);
		
		Debug.Log("reach target speed " + reachTargetSizeSpeed);
		
		myTime += Time.deltaTime * reachTargetSizeSpeed;
		// PingPong bounces between 0 and 4, so the size cycles from 0.4 to 4.4. For example,
		// myTime 5 gives 0.4 + 3 = 3.4.
		aimingSphereSize = aimingSphereMinSize + Mathf.PingPong(myTime, aimingSphereMaxSize);
		
		optimalSphere.transform.position = closestTarget.transform.position;
		optimalSphere.renderer.enabled = true;
		
		// The sphere shows green only while it is no larger than the optimal scale of 1.2, which
		// is the same test ShootMode2 uses.
		if(aimingSphereSize <= optimalSphere.transform.localScale.x){
			aimingSphere.renderer.material.color = Color.green;
		}else{
			aimingSphere.renderer.material.color = Color.red;
		}
	}
	
	void AimingMode1()
	{
		// The target size grows with tension and is clamped to between 0.4 and 4.
		aimingTargetSize = aimingSphereMinSize + HeartHolder.TensionPercentage * (aimingSphereMaxSize - aimingSphereMinSize);
		aimingTargetSize = Mathf.Clamp(aimingTargetSize, aimingSphereMinSize, aimingSphereMaxSize);
		
		float distance = Vector3.Distance(transform.position, closestTarget.transform.position);
		float correctedDistance = distance - optimalAimingDistance ;
		if(correctedDistance < 0) correctedDistance = 0;
		
		// Beyond 8 units, speed falls with distance. For example, a distance of 23 gives a
		// corrected distance of 15, so the speed is 10 - 0.5 * 5 = 7.5.
		reachTargetSizeSpeed = maxReachTargetSpeed - (correctedDistance/worstAimingDistance) * (maxReachTargetSpeed - minReachTargetSpeed);
		reachTargetSizeSpeed = Mathf.Clamp (reachTargetSizeSpeed, minReachTargetSpeed, maxReachTargetSpeed);
		
		// Mathf.Lerp clamps its t to 1, so with a speed of 5 or more the size jumps straight to
		// the target.
		aimingSphereSize = Mathf.Lerp(aimingSphereSize, aimingTargetSize, reachTargetSizeSpeed);
	}
	
	void AimingMode2()
	{
		reachTargetSizeSpeed = maxReachTargetSpeed - HeartHolder.TensionPercentage * (maxReachTargetSpeed - minReachTargetSpeed);
		reachTargetSizeSpeed = Mathf.Clamp (reachTargetSizeSpeed, minReachTargetSpeed, maxReachTargetSpeed);
		
		float distance = Vector3.Distance(transform.position, closestTarget.transform.position);
		float correctedDistance = distance - optimalAimingDistance ;
		if(correctedDistance < 0) correctedDistance = 0;
		
		// Here distance sets the size. For example, a corrected distance of 15 gives 0.4 + 0.5 *
		// 3.6 = 2.2.
		aimingTargetSize = aimingSphereMinSize + (correctedDistance/worstAimingDistance) * (aimingSphereMaxSize - aimingSphereMinSize);
		aimingTargetSize = Mathf.Clamp(aimingTargetSize, aimingSphereMinSize, aimingSphereMaxSize);
		
		aimingSphereSize = Mathf.Lerp(aimingSphereSize, aimingTargetSize, reachTargetSizeSpeed);
		
	}
	
	void LateUpdate ()
	{
		// Clearing first means that with no weapon or no targets, Update skips aiming next frame.
		closestTarget = null;
		
		if(!equipedWeapon) return;
		
		// Ties keep the earlier entry, because the comparison is strict.
		targetsOnScreen.ForEach(pickClosestTargetable);

		if(closestTarget && wantedToAim)
		{
			equipedWeapon.Aim(closestTarget);
			
			aimingSphere.transform.position = closestTarget.transform.position;
			aimingSphere.renderer.enabled = true;
		}
		else
		{
			equipedWeapon.Idle();
			
 			aimingSphere.renderer.enabled = false;
			optimalSphere.renderer.enabled = false;
			
			aimingSphereSize = aimingSphereMaxSize;
			aimingTargetSize = 1f;
		}

		// A new list replaces the old one, so a reference held from a previous frame no longer
		// feeds target selection.
		targetsOnScreen = new List<Targetable>();
		debugTarget = closestTarget;
	}
	
	// equipment delegated to weapons
	public void Equip(Weapon weapon){
		// The previously held weapon is released only when a different weapon is given.
		if(equipedWeapon != weapon) Unequip();
		weapon.Equip(this);
		equipedWeapon = weapon;
		
		// Both spheres are created once, on the first Equip, and are reused for later weapons.
		if(!aimingSphere)
		{
			aimingSphere = Instantiate(AimingSphere) as GameObject;
			aimingSphere.renderer.enabled = false;
			
			optimalSphere = Instantiate(AimingSphere) as GameObject;
			optimalSphere.renderer.enabled = false;
			optimalSphere.transform.localScale = new Vector3(aimingSphereMinSize * optimalSizeMultiplier, aimingSphereMinSize * optimalSizeMultiplier, aimingSphereMinSize * optimalSizeMultiplier);
			optimalSphere.renderer.material.color = Color.gray;
		}
	}
	public void Unequip(){
		if(!equipedWeapon) return;
	
		equipedWeapon.Unequip();
		equipedWeapon = null;
	}
	
	// methods relative to shooting
	public void Shoot ()
	{
		if(!equipedWeapon) return;
		if(!wantedToAim)
		{
			equipedWeapon.Shoot(null);
		}
		ShootMode2();
	}
	
	void ShootMode1()
	{
		// This picks a random point inside the aiming sphere; its radius is half of
		// aimingSphereSize.
		Vector3 rndVec = aimingSphere.transform.position + Random.insideUnitSphere * aimingSphereSize/2;
		
		RaycastHit hit;
		// Inverting the mask makes the raycast hit every layer except the one named here.
		int layerMask = 1 << LayerMask.NameToLayer("DefautOnly");
		layerMask = ~layerMask;
		// A hit on a collider with no Targetable fires nothing. Only a complete miss fires at
		// null.
		if (Physics.Raycast (transform.position, rndVec - transform.position, out hit, float.MaxValue, layerMask)) {
			Targetable targetable = hit.collider.GetComponent<Targetable>();
			if(targetable)
			{
				equipedWeapon.Shoot(targetable);
			}
		}
		else
		{
			equipedWeapon.Shoot(null);
		}
	}
	
	void ShootMode2()
	{
		// The weapon gets the target only while the pulsing sphere is within the optimal sphere's
		// x scale.
		if(aimingSphereSize <= optimalSphere.transform.localScale.x)
			equipedWeapon.Shoot(closestTarget);
		else
			equipedWeapon.Shoot(null);	
	}
	
	// internal mecanisms, not to call manually
	void pickClosestTargetable(Targetable targetable){
		// The first candidate becomes the current best. The check below then compares it with
		// itself and leaves it unchanged.
		if(!closestTarget) { closestTarget = targetable; }
		
		if(targetable.toScreenCenter.magnitude < closestTarget.toScreenCenter.magnitude) {
			closestTarget = targetable; 
		}
	}
	public List<Targetable> GetTargetsOnScreen()
	{
		// This returns the live list itself, not a copy.
		return targetsOnScreen;
	}
}
