using System.Collections.Generic;
using System.Linq;
using MiniGame;
using UnityEngine;
using Xunit;

public class MiniGameTests : HostTest
{
    static T Character<T>(ECategory category) where T : MiniGame.CharacterController
    {
        MainCamera();
        var data = Inactive<CharacterData>("character");
        data.category = category;
        var controller = data.gameObject.AddComponent<T>();
        data.gameObject.SetActive(true);
        return controller;
    }

    static void HoldTouch(float worldX, float worldY, int frames)
    {
        Host.TouchDown(0, Screen(worldX, worldY));
        for (int i = 0; i < frames; i++) Host.Frame();
        Host.TouchUp(0);
        Host.Frame();
    }

    [Fact]
    public void ARunningCharacterMovesTowardTheTouchAndFacesIt()
    {
        var runner = Character<RunningController>(ECategory.RUNNING);
        HoldTouch(3f, 2f, 30);
        var p = runner.transform.position;
        Assert.InRange(p.x, 2f, 3f);
        Assert.InRange(p.y, 1.3f, 2f);
        Assert.True(runner.transform.localScale.x > 0f);
        HoldTouch(-3f, 2f, 5);
        Assert.True(runner.transform.localScale.x < 0f);

        RunningController._canRun = false;
        var x = runner.transform.position.x;
        HoldTouch(3f, 2f, 5);
        RunningController._canRun = true;
        Assert.Equal(x, runner.transform.position.x);
    }

    [Fact]
    public void OtherCharactersJumpAlongTheGroundTurnOrStay()
    {
        var jumper = Character<JumpingController>(ECategory.JUMPING);
        HoldTouch(3f, 3f, 30);
        Assert.InRange(jumper.transform.position.x, 2f, 3f);
        Assert.Equal(0f, jumper.transform.position.y);

        Host.Reset(DataDir);
        var rotor = Character<RotationController>(ECategory.ROTATION);
        HoldTouch(-3f, 0f, 1);
        Assert.Equal(90f, rotor.transform.eulerAngles.z, 0);

        Host.Reset(DataDir);
        var stayer = Character<StayingController>(ECategory.STAYING);
        HoldTouch(3f, 0f, 5);
        Assert.Equal(Vector3.zero, stayer.transform.position);
        stayer.gameObject.SetActive(false);
        Host.Frame();
        Assert.Null(stayer.GetComponent<StayingController>());
    }

    // A MiniGameBtn with a container, the show clip and a play button with its two faces and its
    // centre picture.
    static MiniGameBtn Buttons()
    {
        MainCamera();
        var mg = Inactive<MiniGameBtn>("buttons");
        var anim = mg.gameObject.AddComponent<Animation>();
        anim.playAutomatically = false;
        anim.AddClip(new AnimationClip { name = "MG_ShowBtn", length = 0.5f }, "MG_ShowBtn");
        new GameObject("btn_PlayContainer").AddComponent<RectTransform>().transform.SetParent(mg.transform);
        var play = new GameObject("btn");
        play.transform.position = new Vector3(0f, 0f, 500f);
        play.AddComponent<RectTransform>().sizeDelta = new Vector2(150f, 150f);
        play.AddComponent<ButtonWidgetMG>();
        foreach (var face in new[] { "btn_play_act", "btn_play_pas", "monkey" })
        {
            var f = new GameObject(face);
            f.transform.SetParent(play.transform);
            f.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        }
        mg.btnPlay = play;
        for (int i = 0; i < 4; i++)
        {
            mg.btnActTxtr.Add(new Texture2D(1, 1) { name = "act" + i });
            mg.btnPasTxtr.Add(new Texture2D(1, 1) { name = "pas" + i });
            mg.centerTxtr.Add(new Texture2D(1, 1) { name = "centre" + i });
        }
        mg.gameObject.SetActive(true);
        return mg;
    }

    static string Face(GameObject button, string face) { return button.transform.Find(face).GetComponent<Renderer>().sharedMaterial.mainTexture.name; }

    [Fact]
    public void PlayButtonsGetPairedRandomTexturesAndOneIsPressedAtATime()
    {
        var mg = Buttons();
        mg.CreateBtn("", 3);
        Assert.Equal(3, mg._instBtns.Count);
        foreach (var b in mg._instBtns)
            Assert.Equal(Face(b, "btn_play_act").Substring(3), Face(b, "btn_play_pas").Substring(3));
        Assert.Equal(3, mg._instBtns.Select(b => Face(b, "btn_play_act")).Distinct().Count());
        Assert.Single(mg.btnActTxtr);
        Assert.Equal(360f, mg.transform.Find("btn_PlayContainer").GetComponent<RectTransform>().sizeDelta.x);
        Assert.True(mg.GetComponent<Animation>().IsPlaying("MG_ShowBtn"));

        mg._instBtns[1].GetComponent<ButtonWidgetMG>().Touch();
        mg.SetBtnState(2, true);
        Assert.True(mg.isTouch);
        Assert.True(mg._instBtns[1].transform.Find("btn_play_act").gameObject.activeSelf);
        Assert.False(mg._instBtns[2].transform.Find("btn_play_act").gameObject.activeSelf);
        mg.SetBtnState(0, false);
        Assert.False(mg._instBtns[1].transform.Find("btn_play_act").gameObject.activeSelf);
        Assert.False(mg.isTouch);
    }

    [Fact]
    public void TheManagerMakesTheButtonsAndTheHandShowsTouchThenButtonPressInTurnUntilTheFirstTouch()
    {
        var mg = Buttons();
        var data = Inactive<CharacterData>("jumper");
        data.category = ECategory.JUMPING;
        data.buttonContainer = mg.transform;
        var helper = data.gameObject.AddComponent<HandHelper>();
        helper.hand = new GameObject("hand");
        helper.hand.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { color = new Color(1f, 1f, 1f, 0f) };
        helper.delayTime = 0.5f;
        data.gameObject.AddComponent<MiniGameManager>().btnNum = 2;
        data.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal(2, mg._instBtns.Count);
        var hand = helper.hand.GetComponent<Renderer>().material;

        Host.Run(0.4f);
        Assert.Equal(0f, hand.color.a);
        Host.Run(0.5f);
        Assert.True(hand.color.a >= 1f);
        Assert.Equal(-1100f, helper.hand.transform.position.z);
        Host.Run(2.5f);
        Assert.Equal(-2424f, helper.hand.transform.position.z);
        Host.Run(0.4f);
        Assert.True(mg.isTouch);
        Host.Run(1.5f);
        Assert.DoesNotContain(mg._instBtns, b => b.transform.Find("btn_play_act").gameObject.activeSelf);

        Host.TouchDown(0, Screen(3f, 0f));
        Host.Frame();
        Assert.Equal(0f, hand.color.a);
        Assert.Equal(0.8f, helper.delayTime, 3);
    }
}
