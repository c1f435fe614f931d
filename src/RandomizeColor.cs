using UnityEngine;

public class RandomizeColor : MonoBehaviour {
	
	GUITexture me;
	float count = 0.0f;
	
	// Use this for initialization
	void Start () {
		me = gameObject.GetComponent<GUITexture>();
	}
	
	// Update is called once per frame
	void Update () {
		if(me!=null){
			count += Time.deltaTime;
			// Recolour about ten times a second, with channels kept off the extremes.
			if(count > 0.1f){
				count = 0;
				me.color = new Color(Random.Range(0.1f, 0.9f),Random.Range(0.1f, 0.9f),Random.Range(0.1f, 0.9f));
			}
		}
	}
}
