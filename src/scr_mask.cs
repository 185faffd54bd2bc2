/*
 * Attaches one Characters value, held in mask, to a scene object.
 */
using UnityEngine;

public class scr_mask : MonoBehaviour {

    public Characters mask;

}
