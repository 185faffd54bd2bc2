// What the companion app keeps for as long as it runs, across its scene reloads.
public static class ClientGame
{
    private static bool haveShownMenu;

    // True only the first time the menu asks, in this run of the app.
    public static bool FirstTimeInMenu
    {
        get
        {
            bool firstTime = !haveShownMenu;
            haveShownMenu = true;
            return firstTime;
        }
    }
}
