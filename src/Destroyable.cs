/*
 * Gives an object one hit point, so any total damage of 1 or more destroys it. When Hit brings HP
 * to zero or below, Death spawns the optional blood prefab at the object's position and then
 * destroys the object.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour {

    public GameObject BloodSystem;
    float HP = 1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Hit(float Damages)
    {
        HP -= Damages;

        if (HP <= 0)
        {
            Death();
        }
    }

    public void Death()
    {
        if (BloodSystem)
        {
            GameObject Blood = Instantiate(BloodSystem) as GameObject;
            Blood.transform.position = this.transform.position;
        }
        Destroy(this.gameObject);
        
    }
}
