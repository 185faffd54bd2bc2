// The game set-up panels of the menu's set-up screen.
public enum SetUpPanels
{
    PUPPET_FEVER
}
