using UnityEngine;

/// <summary>
/// Serializable so that the settings are saved with the component and edited in the inspector.
/// </summary>
[System.Serializable]
public class STMWaveRotationControl {
    /*
     * STM Wave Rotation is a mode of animation that rotates the letters in manner
     * that resembles a wave-like motion.
    */
    [Range(0, 1), Tooltip("Timing offset compared to other waves.")]
    public float phase = 0;
    [Tooltip("How fast the wave will move over time.")]
    public float speed = 0;
    [Tooltip("Multiplier on the current wave value.")]
    public float strength = 0;
    [Tooltip("Timing difference between letters.")]
    public float density = 0;
    /// <summary>
    /// Defaults to a flat curve at 0 between the keys at 0 and 1.
    /// </summary>
    public AnimationCurve curveZ = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
    [Tooltip("Origin position of this animation.")]
    public Vector2 pivot = Vector2.zero;
}

[System.Serializable]
public class STMWaveScaleControl {
    /*
     * STM Wave Scale is a mode of animation that lets you scale the letters in manner
     * that resembles a wave-like motion.
    */
    [Tooltip("Timing offset compared to other waves."), Range(0, 1)]
    public float phase = 0;
    /// <summary>
    /// Each axis has its own curve, and speed, strength and density are also per axis here.
    /// </summary>
    public AnimationCurve curveX = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
    public AnimationCurve curveY = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
    [Tooltip("How fast the wave will move over time.")]
    public Vector2 speed = Vector2.zero;
    [Tooltip("Multiplier on the current wave value.")]
    public Vector2 strength = Vector2.zero;
    [Tooltip("Timing difference between letters.")]
    public Vector2 density = Vector2.zero;
    [Tooltip("Origin position of this animation.")]
    public Vector2 pivot = Vector2.zero;
}

[System.Serializable]
public class STMTextContainer {
    /*
     * Formatted text container used in Super Text Mesh.
    */

    public string text;
    public STMTextContainer(string text)
    {
        this.text = text;
    }
}
