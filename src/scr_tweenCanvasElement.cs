/*
 * Wraps iTween calls for a UI element so callers can give anchored positions: MoveTo and MoveToY
 * turn the anchored target into a local position with ToLocal and tween that. Scale and rotation
 * go straight to iTween, and Stop and IsTweening look at the iTween tweens on this object.
 */
using UnityEngine;

// Tweens a canvas element with iTween: moves on its anchored position, scales and rotates it.
[RequireComponent(typeof(RectTransform))]
public class scr_tweenCanvasElement : MonoBehaviour
{
    public RectTransform RectTransform
    {
        // The cast holds because RequireComponent keeps a RectTransform on the object.
        get { return (RectTransform)transform; }
    }

    public void MoveTo(Vector2 anchoredPosition, float time, float delay, iTween.EaseType easeType)
    {
        Vector2 position = ToLocal(anchoredPosition);
        iTween.MoveTo(gameObject, iTween.Hash("x", position.x, "y", position.y, "islocal", true, "time", time, "delay", delay, "easetype", easeType));
    }

    public void MoveToY(float anchoredY, float time, float delay, iTween.EaseType easeType)
    {
        Vector2 position = ToLocal(new Vector2(RectTransform.anchoredPosition.x, anchoredY));
        // Only y is tweened; the current anchored x only fills the vector.
        iTween.MoveTo(gameObject, iTween.Hash("y", position.y, "islocal", true, "time", time, "delay", delay, "easetype", easeType));
    }

    public void ScaleTo(Vector3 scale, float time, float delay, iTween.EaseType easeType)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType));
    }

    public void ScaleFrom(Vector3 scale, float time, float delay, iTween.EaseType easeType)
    {
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType));
    }

    // startTarget gets startMessage when the tween starts, after its delay.
    public void ScaleFrom(Vector3 scale, float time, float delay, iTween.EaseType easeType, GameObject startTarget, string startMessage)
    {
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType, "onstarttarget", startTarget, "onstart", startMessage));
    }

    public void RotateTo(Vector3 rotation, float time, float delay, iTween.EaseType easeType)
    {
        iTween.RotateTo(gameObject, iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", easeType));
    }

    public void RotateToLocal(Vector3 rotation, float time, float delay, iTween.EaseType easeType)
    {
        // Unlike RotateTo, this turns the local rotation, relative to the parent.
        iTween.RotateTo(gameObject, iTween.Hash("rotation", rotation, "islocal", true, "time", time, "delay", delay, "easetype", easeType));
    }

    public void Stop()
    {
        iTween.Stop(gameObject);
    }

    public bool IsTweening()
    {
        // iTween adds an iTween component to the object for each running tween, so any such
        // component counts as tweening.
        return GetComponent<iTween>() != null;
    }

    // The local position that puts the element at this anchored position.
    private Vector2 ToLocal(Vector2 anchoredPosition)
    {
        Vector2 local = transform.localPosition;
        // The offset between local and anchored position stays the same while parent, anchors and
        // pivot stay put: local (100, 50) with anchored (20, 10) gives offset (80, 40), so
        // anchored target (0, 0) becomes local (80, 40).
        return anchoredPosition + (local - RectTransform.anchoredPosition);
    }
}
