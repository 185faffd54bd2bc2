/*
 * Discrete slider made of a row of scr_button images: every image up to and including currentValue
 * shows the full sprite, and the rest show the empty one. The value is kept within
 * 0..range.Length-1, and either Initialize overload must run first, since it caches the Image
 * components that UpdateRange uses. Each change through IncreaseRange, DecreaseRange or SetRange
 * redraws the row, then raises the percentage event followed by the integer event, and only when
 * the value actually changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_rangeSelection : MonoBehaviour
{
    public Sprite rangeEmpty, rangeFull;
    /// <summary>
    /// Cached from range in Initialize, one Image per button at the same index.
    /// </summary>
    private Image[] rangeImage;

    public scr_button increase, decrease;

    public scr_button[] range;
    public Text percentage;

    /// <summary>
    /// Raised after onValueChangedPercentage. Neither event fires on Initialize or when a clamp
    /// leaves the value unchanged.
    /// </summary>
    public event System.Action<int> onValueChanged;
    public event System.Action<float> onValueChangedPercentage;

    private int currentValue;
    private bool haveInitialized = false;

	void Start ()
    {
		
	}

    public void Initialize(int startValue)
    {
        if(haveInitialized)
        {
            return;
        }

        haveInitialized = true;

        // An out-of-range startValue is clamped, for example -3 gives 0.
        currentValue = Mathf.Clamp(startValue, 0, range.Length - 1);

        rangeImage = new Image[range.Length];

        for (int i = 0; i < range.Length; i++)
        {
            rangeImage[i] = range[i].GetComponent<Image>();
        }

        UpdateRange();
    }

    public void Initialize(float percentage)
    {
        haveInitialized = true;
        // Floor of percentage times the segment count: 0.5 with 5 segments gives 2, and 1.0 gives
        // 5, which is clamped to 4.
        int startValue = Mathf.FloorToInt(percentage * range.Length);

        currentValue = Mathf.Clamp(startValue, 0, range.Length - 1);

        rangeImage = new Image[range.Length];

        for (int i = 0; i < range.Length; i++)
        {
            rangeImage[i] = range[i].GetComponent<Image>();
        }

        UpdateRange();
    }

    public void IncreaseRange()
    {
        int previous = currentValue;
        // At the top segment the clamp returns the same value, so nothing redraws or fires.
        int to = Mathf.Clamp(currentValue + 1, 0, range.Length - 1);

        if(previous != to)
        {
            currentValue = to;
            UpdateRange();

            if(onValueChangedPercentage != null)
            {
                onValueChangedPercentage(GetCurrentPercentage());
            }

            if (onValueChanged != null)
            {
                onValueChanged(currentValue);
            }
        }
    }

    public void DecreaseRange()
    {
        int previous = currentValue;
        int to = Mathf.Clamp(currentValue - 1, 0, range.Length - 1);

        if (previous != to)
        {
            currentValue = to;
            UpdateRange();

            if (onValueChangedPercentage != null)
            {
                onValueChangedPercentage(GetCurrentPercentage());
            }

            if (onValueChanged != null)
            {
                onValueChanged(currentValue);
            }
        }
    }

    public void SetRange(int to)
    {
        int _to = Mathf.Clamp(to, 0, range.Length - 1);

        if(_to != currentValue)
        {
            currentValue = _to;
            UpdateRange();

            if (onValueChangedPercentage != null)
            {
                onValueChangedPercentage(GetCurrentPercentage());
            }

            if (onValueChanged != null)
            {
                onValueChanged(currentValue);
            }
        }
    }

    void UpdateRange()
    {
        for (int i = 0; i < rangeImage.Length; i++)
        {
            // The comparison uses <=, so value 0 still fills the first segment.
            if(i <= currentValue)
            {
                rangeImage[i].sprite = rangeFull;
            }
            else
            {
                rangeImage[i].sprite = rangeEmpty;
            }
        }

        if(percentage != null)
        {
            // Shows the value as a percent of the top index, for example value 2 of 5 segments
            // reads "50%".
            percentage.text = (GetCurrentPercentage() * 100.0f).ToString() + "%";
        }
    }

    public int GetCurrentValue()
    {
        return currentValue;
    }

    public float GetCurrentPercentage()
    {
        // With one segment or fewer there is no span to divide by, so the result is 0.
        if (currentValue == 0 || range.Length <= 1)
        {
            return 0.0f;
        }
        // Maps the index onto 0..1, where the last index gives 1.
        return (float)currentValue / (float)(range.Length - 1);
    }
}
