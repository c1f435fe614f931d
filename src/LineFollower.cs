/*
 * At Start, one iTween move carries this object along the path transforms at speed, facing along
 * it and repeating per loopType.
 */
using UnityEngine;

public class LineFollower : MonoBehaviour
{

	public Transform[] path;
	public float speed = 2f;
	public iTween.LoopType loopType = iTween.LoopType.loop;

	void Start ()
	{

		StartMoving();

	}

	void Update ()
	{

	}

	void StartMoving ()
	{

        iTween.MoveTo(gameObject, iTween.Hash("path", path, "speed", speed, "orienttopath", true, "looptype", loopType));
	}

}
