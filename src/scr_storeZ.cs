/*
 * Shows this object's world z position in its child TextMesh when it starts.
 */
using UnityEngine;

class scr_storeZ : MonoBehaviour {
    private TextMesh text;

    void Start()
    {
        text = GetComponentInChildren<TextMesh>();
        text.text = transform.position.z.ToString();
    }
}
