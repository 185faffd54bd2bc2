/*
 * Forwards each emotion request to the scr_puppetEmotions handler passed to SetUp and ignores
 * requests until a handler is set.
 */
using UnityEngine;

public class scr_puppetEmotionsMsg : MonoBehaviour
{
    private scr_puppetEmotions emotion;

    /// <summary>
    /// Calling SetUp again replaces the handler, and passing null turns forwarding off.
    /// </summary>
    public void SetUp (scr_puppetEmotions emotionHandler)
    {
        emotion = emotionHandler;
    }

    public void SetEmotionDefault()
    {
        // Each method repeats this guard, and the handler's own check then skips a request for the
        // emotion already shown.
        if (emotion == null) return;
		emotion.SetEmotionDefault();
	}

	public void SetEmotionAngry()
	{
        if (emotion == null) return;
		emotion.SetEmotionAngry();
	}

	public void SetEmotionScared()
	{
        if (emotion == null) return;
		emotion.SetEmotionScared();
	}

	public void SetEmotionSad()
	{
        if (emotion == null) return;
		emotion.SetEmotionSad();
	}

	public void SetEmotionSick()
	{
        if (emotion == null) return;
		emotion.SetEmotionSick();
	}

	public void SetEmotionHappy()
	{
        if (emotion == null) return;
		emotion.SetEmotionHappy();
	}

    public void SetEmotionBlasted()
    {
        if (emotion == null) return;
        emotion.SetEmotionBlasted();
    }

    public void SetEmotionDizzy()
    {
        if (emotion == null) return;
        emotion.SetEmotionDizzy();
    }
}
