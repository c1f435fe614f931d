/*
 * Picks one of two gunshot clips at random when Shoot runs and plays it at half volume through the
 * object's audio source.
 */
using UnityEngine;

public class DesertEagleSounds : MonoBehaviour
{
    public AudioClip shoot_01;
    public AudioClip shoot_02;

    void Shoot()
    {
        // Random.value includes 1, so scaling by 1.99 and flooring gives only 0 or 1.
        int randomSound = Mathf.FloorToInt(Random.value * 1.99f);

        switch (randomSound)
        {
            case 0:
                audio.PlayOneShot(shoot_01, 0.5f);
                break;

            case 1:
                audio.PlayOneShot(shoot_02, 0.5f);
                break;
        }
    }
}
