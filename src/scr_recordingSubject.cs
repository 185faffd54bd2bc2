using UnityEngine;

/// <summary>
/// Add this scripting to anything that has a cyrobexObject so it can be recorded
/// </summary>
[RequireComponent(typeof(scr_cyrobexObject))]
public class scr_recordingSubject : MonoBehaviour
{
   
}
