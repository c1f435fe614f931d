/*
 * Plays one of four voice clips at random intervals through the object's audio source.
 */
using UnityEngine;

public class SphereSounds : MonoBehaviour {

    public AudioClip stay_01;
    public AudioClip stay_02;
    public AudioClip with_me;
    public AudioClip with_us;
    private AudioSource audioSource;
    float lastPlay;
    float nextPlay = 1;

	// Use this for initialization
	void Start () {
        audioSource = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {

        lastPlay += Time.deltaTime;

        if (lastPlay > nextPlay)
        {
            AudioClip clipToPlay = null;
            // Random.value includes 1, so scaling by 3.99 and flooring gives only 0 to 3, one
            // value per clip.
            int random = Mathf.FloorToInt(Random.value * 3.99f);
            switch (random)
            {
                case 0:
                    clipToPlay = stay_01;
                    break;

                case 1:
                    clipToPlay = stay_02;
                    break;

                case 2:
                    clipToPlay = with_me;       
                    break;

                case 3:
                    clipToPlay = with_us;
                    break;
            }
            audioSource.PlayOneShot(clipToPlay);
            lastPlay = 0;
            // The next clip plays 2 to 6 seconds after this one, rolled again each time. The first
            // clip waits just over 1 second.
            nextPlay = 2 + Random.value * 4;
        }

        
	
	}
}
