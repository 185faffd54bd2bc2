/*
 * Each frame after Update, moves this object's Rigidbody to the target's position via
 * MovePosition.
 */
using UnityEngine;

public class scr_handphysCol : MonoBehaviour {


    public Transform target;

    Rigidbody r;
    
	void Start () {
        r = GetComponent<Rigidbody>();
    }

    void LateUpdate()
    {
        r.MovePosition(target.position);
    }
}
