/*
 * Tags an object with its rig part. The default is BODY.
 */
using UnityEngine;

public class scr_rigBodyParts : MonoBehaviour
{
    public enum Part
    {
        MASK,
        BODY,
        LEFT_HAND,
        RIGHT_HAND
    }

    public Part part = Part.BODY;
}
