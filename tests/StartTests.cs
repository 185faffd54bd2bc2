using UnityEngine;
using Xunit;

public class StartTests
{
    // The splash shows the logos while the entitlement is checked; with no licence server it is refused and the game quits.
    [Fact]
    public void StartSceneQuitsOnTheRefusedEntitlement()
    {
        // Ten seconds covers the logos and the refused check.
        string log = Game.Run(SceneTable.START, "wait 10");

        Assert.Contains("LogoFather1", log);
        Assert.Contains("Failed check:", log);
        // Quitting is checked as well as the log, so a refused check that lets the game go on
        // fails.
        Assert.True(EngineLoop.quitRequested);
        Assert.DoesNotContain("Check succeeded", log);
    }
}
