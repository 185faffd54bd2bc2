/*
 * Declares a MonoBehaviour holding a hand, x and y limits, an indicator Transform and a few
 * private fields, with no methods.
 */
using UnityEngine;

public class scr_goTouchIndicator : MonoBehaviour {

    public Hand hand = Hand.RIGHT;

    public float yMax;
    public float yMin;

    public float xMax;
    public float xMin;

    public Transform indicator;

    MeshRenderer mesh;

    bool indicatorActive;

    float centerY;
}
