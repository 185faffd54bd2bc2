/*
 * Makes a keyboard from the prefab at a given position and rotation and keeps it as the current
 * one until RemoveCurrentKeyboard takes it away. When asked, iTween grows it from zero scale on
 * the way in and shrinks it to zero on the way out.
 */
using UnityEngine;

// Brings up the VR keyboard where it is needed and takes it away again; one keyboard at a time.
public class scr_VirtualKeyboard : MonoBehaviour
{
    public VRKeyboardPuppetFever keyboardPrefab;

    private VRKeyboardPuppetFever currentKeyboard;

    public VRKeyboardPuppetFever ActivateKeyboard(Vector3 position, Vector3 euler, bool animate)
    {
        currentKeyboard = Instantiate(keyboardPrefab, position, Quaternion.Euler(euler));
        // A new keyboard drops every key until canType is set true
        // (VRKeyboardPuppetFever.HandleClick).
        currentKeyboard.canType = false;
        currentKeyboard.gameObject.SetActive(true);

        if (animate)
            iTween.ScaleFrom(currentKeyboard.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));

        return currentKeyboard;
    }

    public bool HaveKeyboard()
    {
        return currentKeyboard != null;
    }

    public VRKeyboardPuppetFever GetCurrentKeyboard()
    {
        return currentKeyboard;
    }

    public void RemoveCurrentKeyboard(bool animate)
    {
        if (currentKeyboard == null)
            return;

        // Typing stops at once, so no key gets through while the keyboard shrinks.
        currentKeyboard.canType = false;

        if (animate)
        {
            iTween.ScaleTo(currentKeyboard.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
            // The object is destroyed at 0.35 s, just after the 0.3 s shrink has finished.
            Destroy(currentKeyboard.gameObject, 0.35f);
        }
        else
        {
            Destroy(currentKeyboard.gameObject);
        }

        // Cleared at once, even while the object is still shrinking, so HaveKeyboard is false
        // straight away.
        currentKeyboard = null;
    }
}
