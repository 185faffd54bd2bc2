using UnityEngine;

// Marks an object of the game's own (Cyrobex) object set; a scr_recordingSubject needs one beside it.
public class scr_cyrobexObject : MonoBehaviour
{
}
