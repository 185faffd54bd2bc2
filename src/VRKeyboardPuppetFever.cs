using Weelco.VRKeyboard;

// The game's VR keyboard: passes its keys on only while it may type.
public class VRKeyboardPuppetFever : VRKeyboardBase
{
    public bool canType;

    protected override void HandleClick(string value)
    {
        if (!canType)
            return;

        base.HandleClick(value);
    }
}
