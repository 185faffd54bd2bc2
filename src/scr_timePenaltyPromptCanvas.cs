using UnityEngine;
using UnityEngine.UI;

// The prompt that shows the time lost to a penalty: pops in, stays a moment, shrinks away and is gone.
[RequireComponent(typeof(RectTransform))]
public class scr_timePenaltyPromptCanvas : MonoBehaviour
{
    public Text textTime;

    public void Init(string time)
    {
        textTime.text = "-" + time;

        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "delay", 1.5f, "easetype", iTween.EaseType.easeInBack));
        Destroy(gameObject, 1.9f);
    }
}
