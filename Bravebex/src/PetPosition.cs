/*
 * Snaps this object to the pet controller's position at Awake, at Start and on every LateUpdate,
 * whenever that instance exists.
 */
using UnityEngine;

public class PetPosition : MonoBehaviour {

    void Awake()
    {
        LateUpdate();
    }

    void Start()
    {
        LateUpdate();
    }

    void LateUpdate()
	{
        if (PetController2D.Instance)
		{
			transform.position = PetController2D.Instance.transform.position;
		}
	}
}
