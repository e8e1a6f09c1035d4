using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ParentalGateTests : HostTest
{
    string _result = "none";

    void Open(string view = "UI/ParentalGateUIView")
    {
        UIScene();
        var svc = AppState.instance.parentalGateSvc;
        svc.uriUIView = view;
        svc.CreateUIView(g => _result = "success", g => _result = "reject", g => _result = "close");
        Host.Frame();
    }

    [Fact]
    public void TheSumGatePassesOnTheRightNumberAndGoesAway()
    {
        Open();
        Assert.True(AppState.instance.isShowParentalGate);
        var answers = Answers();
        Assert.Equal(3, answers.Distinct().Count());
        int index = System.Array.IndexOf(answers, RightAnswer().ToString());
        Assert.True(index >= 0);
        Host.Tap(Screen(-3f + 3f * index, -1f));
        Assert.Equal("success", _result);
        Assert.Null(Object.FindObjectOfType<ParentalGateControllerUni>());
        Assert.False(AppState.instance.isShowParentalGate);
        Assert.Contains("AudioSource: play SingleClick at volume 1", Host.Log);
    }

    [Fact]
    public void TheSumGateRejectsAWrongNumberAndClosesOnClose()
    {
        Open();
        var answers = Answers();
        int wrong = System.Array.FindIndex(answers, a => a != RightAnswer().ToString());
        Host.Tap(Screen(-3f + 3f * wrong, -1f));
        Assert.Equal("reject", _result);

        Open();
        Host.Tap(Screen(5f, 3.5f));
        Assert.Equal("close", _result);
        Host.Tap(Screen(0f, -1f));
        Assert.Equal("close", _result);
    }

    [Fact]
    public void TheSwipeGatePassesOnATwoFingerSwipeDownAndClosesOnItsCloseBound()
    {
        Open("UI/ParentalGateSwipeUIView");
        Host.TouchDown(0, new Vector2(400f, 600f));
        Host.TouchDown(1, new Vector2(600f, 600f));
        Host.Frame();
        foreach (var y in new[] { 560f, 500f, 350f })
        {
            Host.TouchMove(0, new Vector2(400f, y));
            Host.TouchMove(1, new Vector2(600f, y));
            Host.Frame();
        }
        Host.TouchUp(0);
        Host.TouchUp(1);
        Host.Frame();
        Assert.Equal("success", _result);

        Open("UI/ParentalGateSwipeUIView");
        Host.Tap(Screen(5f, 3.5f));
        Assert.Equal("close", _result);
        Host.Frame();
        Assert.False(AppState.instance.isShowParentalGate);
    }
}
