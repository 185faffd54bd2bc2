using UnityEngine;

// The camera that films the stage for the outside view.
public class scr_stageCam : MonoBehaviour
{
    public void DisableStageCam()
    {
        gameObject.SetActive(false);
    }
}
