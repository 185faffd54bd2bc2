/*
 * A network message with the position and rotation of a head, a left hand and a right hand.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MessageRig : MessageBase
{
	public Vector3 headPosition;
	public Quaternion headRotation;
	public Vector3 leftPosition;
	public Quaternion leftRotation;
	public Vector3 rightPosition;
	public Quaternion rightRotation;
}
