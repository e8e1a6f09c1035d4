/*
 * Drives the drawing screen's widget row through taps and checks what each widget changes: marker
 * colour and eraser, random colour order, stage arrows and their locks, the home button's
 * rate-menu count, the arrow and drawing widgets, and the cheat. GuiScene builds the screen fresh,
 * placing widget i at world (-4+i, -4) so that TapWidget(i) hits it through the shared Screen
 * mapping. Tests then read the static settings, stage and log that the taps leave behind.
 */
using System.Collections.Generic;
using System.Linq;
using Beldero.Utils;
using UnityEngine;
using Xunit;

public class DrawingGuiTests : HostTest
{
    /// <summary>
    /// Each name has an ordering prefix and, after "button:", the command the widget runs;
    /// TapWidget and the Names lookups use these indexes, so reordering entries shifts every tap.
    /// </summary>
    static readonly string[] Names = { "01_button:color=255,0,0", "02_button:color=0,0,255", "03_button:color=0,230,0", "04_button:color=eraser", "05_button:color=random", "06_button:prev", "07_button:next", "08_button:home", "09_button:cheat", "10_button:arrow", "11_button:drawing" };

    // The drawing screen: its GUI widgets in a row at the bottom, the drawing settings and the
    // scene root.
    static GUI_Reactions_New GuiScene()
    {
        UIScene();
        // Three sequences give indexes 0 to 2; the arrow test relies on two taps of next reaching
        // the last one and locking it.
        ScenarioStages.Stage_Draw.SequenceCount = 3;
        ScenarioStages.Stage_Draw.OnLevelWasLoaded();
        new GameObject("MainSceneObject");
        new GameObject("settings").AddComponent<ContourAnalyzisSettings>();
        new GameObject("voices").AddComponent<AudioBundle>();
        var gui = new GameObject("gui").AddComponent<SpriteGUIController>();
        for (int i = 0; i < Names.Length; i++)
        {
            // The home widget gets the name 01_button:home, so GameObject.Find(Names[7]) would not
            // find it; tests only reach it by tapping.
            var w = new GameObject(Names[i].Replace("08_button", "01_button"));
            w.transform.SetParent(gui.transform, false);
            // Widgets sit one unit apart on y = -4; widget 6 lands at (2, -4), which Screen maps
            // to pixel (665.6, 76.8).
            w.transform.position = new Vector3(-4f + i, -4f, 0f);
            w.AddComponent<SpriteGUIWidget>();
            // A 0.8 box leaves a 0.2 gap between neighbours, so a tap at a widget's centre hits
            // only that widget.
            w.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.1f);
            w.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            w.AddComponent<WidgetWobbleReaction>();
            if (Names[i].EndsWith("random")) w.AddComponent<WidgetSwirlReaction>();
            // Only the two arrows get an "off" child, which the arrow test expects to be active
            // while an arrow is locked.
            if (Names[i].EndsWith("prev") || Names[i].EndsWith("next")) new GameObject("off").transform.SetParent(w.transform, false);
        }
        // Created inactive so that its buttons, rate menu and widget parent are set before Awake
        // runs on activation.
        var reactions = Inactive<GUI_Reactions_New>("reactions");
        reactions.PlayBtns = new GameObject("playButtons");
        reactions.GetFullBtn = new GameObject("getFull");
        reactions.RateAppMenu = Resources.Load<GameObject>("UI/RateUsUIView");
        reactions.guiElements_parent = gui.gameObject;
        reactions.gameObject.SetActive(true);
        Host.Frame();
        return reactions;
    }

    static void TapWidget(int i) { Host.Tap(Screen(-4f + i, -4f)); }

    static Color32 Marker { get { return ContourAnalyzisSettings.Instance.MarkerColor; } }

    [Fact]
    public void AColourComesFromItsWidgetNameAndTheEraserFromItsOwnAndTheColourIsNamed()
    {
        GuiScene();
        TapWidget(0);
        Assert.Equal(new Color32(255, 0, 0, 255), Marker);
        Assert.False(ContourAnalyzisSettings.Instance.MarkerIsEraser);
        Host.Run(0.5f);
        // Half a second after the tap, the tapped widget's wobble scale reads 1.3 and an untapped
        // neighbour's stays at 1.
        Assert.Equal(1.3f, GameObject.Find(Names[0]).GetComponent<WidgetWobbleReaction>().ExtraScale.x, 2);
        Assert.Equal(1f, GameObject.Find(Names[1]).GetComponent<WidgetWobbleReaction>().ExtraScale.x, 2);
        TapWidget(3);
        Assert.True(ContourAnalyzisSettings.Instance.MarkerIsEraser);
        TapWidget(2);
        Assert.Contains("Audio: play GREEN", Host.Log);
    }

    [Fact]
    public void RandomColoursComeWithoutRepeatsUntilAllWereUsed()
    {
        GuiScene();
        var picked = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            TapWidget(4);
            Host.Run(0.5f);
            picked.Add(Marker.r + "," + Marker.g + "," + Marker.b);
        }
        // Four picks over three colours: the first three must differ, and the fourth, which starts
        // a new round, must not repeat the third.
        Assert.Equal(3, picked.Take(3).Distinct().Count());
        Assert.All(picked, p => Assert.Contains(p, new[] { "255,0,0", "0,0,255", "0,230,0" }));
        Assert.NotEqual(picked[2], picked[3]);
    }

    [Fact]
    public void TheArrowsLockAtTheEndsAndDuringTransitionsAndStepTheStage()
    {
        GuiScene();
        Host.Frame();
        var prev = GameObject.Find(Names[5]);
        var next = GameObject.Find(Names[6]);
        Assert.True(prev.GetComponent<WidgetWobbleReaction>().Locked);
        Assert.True(prev.transform.Find("off").gameObject.activeSelf);
        Assert.False(next.GetComponent<WidgetWobbleReaction>().Locked);
        TapWidget(6);
        TapWidget(6);
        Assert.Equal(2, ScenarioStages.Stage_Draw.SequenceIndex);
        Assert.True(next.GetComponent<WidgetWobbleReaction>().Locked);
        TapWidget(5);
        Assert.Equal(1, ScenarioStages.Stage_Draw.SequenceIndex);
        // The transition flag locks both arrows after a frame, and a prev tap then leaves the
        // index at 1.
        ScenarioStages.Stage_Draw.IsTransitionaryState = true;
        Host.Frame();
        Assert.True(prev.GetComponent<WidgetWobbleReaction>().Locked && next.GetComponent<WidgetWobbleReaction>().Locked);
        TapWidget(5);
        Assert.Equal(1, ScenarioStages.Stage_Draw.SequenceIndex);
    }

    [Fact]
    public void TheSecondFinishedDrawingTripHomeShowsTheRateMenu()
    {
        ScenarioPlayer.SetVar("[enddraw]", true);
        GuiScene();
        TapWidget(7);
        // The first home tap after a finished drawing only stores 1 in FirstRate and leaves for
        // scene 2 after 0.8 s, with no rate menu.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstRate"));
        Host.Run(0.8f);
        Assert.Equal(new[] { 2 }, Host.LoadedScenes);
        Assert.Null(Object.FindObjectOfType<RateUsControllerUni>());

        // On a second screen in the same test, the home tap opens the rate menu, resets FirstRate
        // to 0 and loads no further scene.
        GuiScene();
        TapWidget(7);
        Host.Frame();
        Assert.NotNull(Object.FindObjectOfType<RateUsControllerUni>());
        Assert.Equal(0, PlayerPrefs.GetInt("FirstRate"));
        Assert.Equal(new[] { 2 }, Host.LoadedScenes);
        ScenarioPlayer.SetVar("[enddraw]", false);
    }

    [Fact]
    public void AfterTheReviewButtonTheHomeButtonNoLongerAsks()
    {
        ScenarioPlayer.SetVar("[enddraw]", true);
        var review = Inactive<ReviewButton>("review");
        review.gameObject.SetActive(true);
        // After the review button is touched, the home tap never writes the FirstRate key.
        review.Touch();
        GuiScene();
        TapWidget(7);
        Assert.False(PlayerPrefs.HasKey("FirstRate"));
        ScenarioPlayer.SetVar("[enddraw]", false);
    }

    [Fact]
    public void TheArrowHoldsItselfForTwoSecondsAndLeavesTheModesOpen()
    {
        ChooseScriptMini.TapDrawing = false;
        GuiScene().Sound_Home = new AudioClip { name = "home" };
        // Two quick taps on the arrow widget play the home clip once. The drawing widget still
        // answers in the meantime, and after 2.1 s the arrow plays again.
        TapWidget(9);
        TapWidget(9);
        Assert.Equal(1, LogCount("Audio: play home"));
        TapWidget(10);
        Assert.True(ChooseScriptMini.TapDrawing);
        Host.Run(2.1f);
        TapWidget(9);
        Assert.Equal(2, LogCount("Audio: play home"));
    }

    [Fact]
    public void TheCheatMakesTheLivingDrawablesWin()
    {
        GuiScene();
        var living = new GameObject("shape").AddComponent<ContourDrawable>();
        // The cheat clears IsLiving on an existing ContourDrawable and sets the zone fade duration
        // to zero.
        TapWidget(8);
        Assert.False(living.IsLiving);
        Assert.Equal(0f, ContourAnalyzisSettings.Instance.ZoneFadeDuration);
    }
}
