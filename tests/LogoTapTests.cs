using Beldero.Utils;
using UnityEngine;
using Xunit;

public class LogoTapTests : HostTest
{
    static readonly Vector2 Centre = new Vector2(512f, 384f);

    static void LogoScene()
    {
        MainCamera();
        var logo = new GameObject("logo");
        logo.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
        logo.AddComponent<LogoTap>();
        new GameObject("fader").AddComponent<SceneFader>();
    }

    [Fact]
    public void TapAfterOneSecondLoadsSceneOneOnce()
    {
        LogoScene();
        Host.Run(0.5f);
        Host.Tap(Centre);
        Host.Run(1f);
        Assert.Empty(Host.LoadedScenes);

        Host.Tap(Centre);
        Host.Tap(Centre);
        Host.Run(1f);
        Host.Tap(Centre);
        Host.Run(1f);
        Assert.Equal(new[] { 1 }, Host.LoadedScenes);
        Assert.Equal(1, LogCount("SceneManager.LoadScene: 1"));
    }

    [Fact]
    public void TapBesideTheLogoDoesNothing()
    {
        LogoScene();
        Host.Run(1.2f);
        Host.Tap(new Vector2(20f, 20f));
        Host.Run(1f);
        Assert.Empty(Host.LoadedScenes);
    }

    [Fact]
    public void EndOfScenarioLoadsLikeATap()
    {
        LogoScene();
        Host.Run(1.2f);
        RENNOVIA.Messenger.Broadcast(ScenarioStages.Stage_End.EventName);
        Host.Run(1f);
        Assert.Equal(new[] { 1 }, Host.LoadedScenes);
    }
}
