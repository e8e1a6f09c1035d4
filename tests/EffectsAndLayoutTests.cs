/*
 * Checks visual helpers with fixed inputs: the touch wobble and swirl steps, placement by camera
 * aspect, stage and bounds measurement, picking the collider under a touch, a start-up scale, a
 * jiggling parent, and a timed alpha fade with an inverted twin. Each test builds its own camera
 * and objects and reads back the resulting transform, bounds or colour.
 */
using System.Linq;
using Mage.Effects;
using UnityEngine;
using Xunit;

public class EffectsAndLayoutTests : HostTest
{
    [Fact]
    public void WobbleSquashesAtTheStartAndStopsAtTheEnd()
    {
        var p = new TouchEffectParameters();
        var scale = Vector3.one;
        // At time 0 the wobble squashes the scale to 1.05 by 0.95 and reports it is still running;
        // at time 1 it reports done and leaves the scale alone.
        Assert.True(p.WobbleReaction(0f, ref scale));
        Assert.Equal(1.05f, scale.x, 4);
        Assert.Equal(0.95f, scale.y, 4);
        scale = Vector3.one;
        Assert.False(p.WobbleReaction(1f, ref scale));
        Assert.Equal(Vector3.one, scale);
    }

    [Fact]
    public void SwirlTurnsBySpeedTimesTheSmoothedFrameTime()
    {
        // A single 0.02 s frame makes the smoothed frame time 0.02, so speed 100 turns 100 × 0.02
        // = 2 degrees about z.
        Host.Frame(0.02f);
        var p = new TouchEffectParameters { speed = 100f };
        var angles = Vector3.zero;
        Assert.True(p.SwirlReaction(0f, ref angles));
        Assert.Equal(2f, angles.z, 4);
        Assert.False(p.SwirlReaction(1f, ref angles));
    }

    static Vector3 PlacedAt(float aspect)
    {
        MainCamera().aspect = aspect;
        var setup = Inactive<PositionSetup>("placed");
        // The starting 9,9,9 remains when no aspect entry matches.
        setup.transform.localPosition = new Vector3(9f, 9f, 9f);
        setup.dictionaryPos[PositionSetup.Aspect.Aspect16by9] = new Vector3(1f, 0f, 0f);
        setup.dictionaryPos[PositionSetup.Aspect.Aspect4by3] = new Vector3(2f, 0f, 0f);
        setup.dictionaryPos[PositionSetup.Aspect.Aspect5by4] = new Vector3(3f, 0f, 0f);
        setup.gameObject.SetActive(true);
        // Each call makes a new main camera, so this one is destroyed to leave the next call's
        // camera as the only one tagged MainCamera.
        Object.Destroy(Camera.main.gameObject);
        Host.Frame();
        return setup.transform.localPosition;
    }

    [Fact]
    public void PositionSetupPlacesByTheCameraAspect()
    {
        Assert.Equal(1f, PlacedAt(16f / 9f).x);
        Assert.Equal(2f, PlacedAt(4f / 3f).x);
        // Portrait aspects use the same entries as their landscape forms, a square uses the 5:4
        // entry, and 1.1 matches none.
        Assert.Equal(1f, PlacedAt(9f / 16f).x);
        Assert.Equal(2f, PlacedAt(3f / 4f).x);
        Assert.Equal(3f, PlacedAt(1f).x);
        Assert.Equal(9f, PlacedAt(1.1f).x);
    }

    static Mesh Quad(float size)
    {
        float h = size / 2f;
        // A square of side size centred on the local origin, so a size of 2 spans -1 to 1.
        return new Mesh { vertices = new[] { new Vector3(-h, -h), new Vector3(h, -h), new Vector3(-h, h), new Vector3(h, h) } };
    }

    [Fact]
    public void CustomScreenMeasuresTheStageAndTheObjects()
    {
        MainCamera().aspect = 1.6f;
        var stage = new CustomScreen.StageSize();
        stage.CalcStageSize();
        // Orthographic size 5 gives a height of 10, and aspect 1.6 gives a width of 16, centred on
        // the origin.
        Assert.Equal(16f, stage.Width, 4);
        Assert.Equal(10f, stage.Height, 4);
        Assert.Equal(new Vector2(8f, 5f), stage.RightTopBorder);
        Assert.Equal(new Vector2(-8f, -5f), stage.LeftBottomBorder);

        var root = new GameObject("root");
        root.transform.position = new Vector3(1f, 1f, 0f);
        var child = new GameObject("child");
        child.transform.SetParent(root.transform, false);
        child.transform.localPosition = new Vector3(4f, 0f, 0f);
        foreach (var go in new[] { root, child })
        {
            go.AddComponent<MeshFilter>().sharedMesh = Quad(2f);
            go.AddComponent<MeshRenderer>();
        }
        var bounds = CustomScreen.GetBounds(root.transform);
        // The root's quad spans (0,0) to (2,2) and the child's, at world (5,1), spans (4,0) to
        // (6,2), so their union is (0,0,0) to (6,2,0).
        Assert.Equal(new Vector3(0f, 0f, 0f), bounds.min);
        Assert.Equal(new Vector3(6f, 2f, 0f), bounds.max);
    }

    [Fact]
    public void CustomScreenFindsTheColliderUnderTheTouch()
    {
        MainCamera();
        var target = new GameObject("target");
        target.transform.position = new Vector3(2f, 0f, 0f);
        target.AddComponent<BoxCollider>();
        // At 76.8 pixels per unit from the screen centre (512, 384), this touch is over world (2,
        // 0), inside the target's unit box.
        Host.TouchDown(0, new Vector2(512f + 2f * 384f / 5f, 384f));
        Host.Frame();
        Assert.True(CustomScreen.GetMousePos() == new Vector2(2f, 0f));
        Assert.Same(target.transform, CustomScreen.GetClickObj());
        // Pixel (100, 100) lies near world (-5.4, -3.7), where there is no collider.
        Host.TouchMove(0, new Vector2(100f, 100f));
        Host.Frame();
        Assert.Null(CustomScreen.GetClickObj());
    }

    [Fact]
    public void CrossScaleSetsItsScaleAtStartAndMoverJigglesItsChildrenByWholeUnits()
    {
        var scaled = Inactive<Rendania_CrossScale>("cross");
        scaled.localScaleX = 2f;
        scaled.localScaleY = 3f;
        scaled.localScaleZ = 1f;
        scaled.transform.localScale = new Vector3(5f, 5f, 5f);
        scaled.gameObject.SetActive(true);
        var child = new GameObject("child").transform;
        child.SetParent(new GameObject("jiggle").AddComponent<mover>().transform);
        var moves = new System.Collections.Generic.HashSet<float>();
        for (int i = 0; i < 30; i++)
        {
            var before = child.position;
            Host.Frame();
            moves.Add((child.position - before).x);
            moves.Add((child.position - before).y);
        }
        // Over 30 frames, every per-frame x and y step of the child is -1, 0 or 1, and all three
        // occur.
        Assert.Equal(new[] { -1f, 0f, 1f }, moves.OrderBy(m => m));
        // The fields replace the 5,5,5 scale that was set before activation.
        Assert.Equal(new Vector3(2f, 3f, 1f), scaled.transform.localScale);
    }

    [Fact]
    public void TransparentEffectReachesItsAlphaAndInvertsTheTwin()
    {
        var shader = Shader.Find("Unlit/Transparent");
        GameObject Faded(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(shader) { color = Color.white };
            return go;
        }
        var effect = Inactive<MgTransparentEffect>("fade");
        effect.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(shader) { color = Color.white };
        effect.targetInvertedEffect = Faded("twin");
        effect.gameObject.SetActive(true);

        // A broadcast that names another object leaves this effect's alpha at 1.
        RENNOVIA.Messenger.Broadcast("AE_TransparentEffect", new AnimationEvent { stringParameter = "other", floatParameter = 0f, intParameter = 30 });
        Host.Frame();
        Assert.Equal(1f, effect.GetComponent<Renderer>().material.color.a);

        effect.SendMessage("OnTransparent", new AnimationEvent { stringParameter = "fade", floatParameter = 0f, intParameter = 30 });
        Host.Frame();
        Assert.Equal(1f, effect.GetComponent<Renderer>().material.color.a);
        // The fade moves the alpha toward the target 0 over time: partway after 0.3 s and at 0
        // after 0.6 s, while the twin ends at 1.
        Host.Run(0.3f);
        float halfway = effect.GetComponent<Renderer>().material.color.a;
        Assert.InRange(halfway, 0.01f, 0.99f);
        Host.Run(0.3f);
        Assert.Equal(0f, effect.GetComponent<Renderer>().material.color.a);
        Assert.Equal(1f, effect.targetInvertedEffect.GetComponent<Renderer>().material.color.a);
    }
}
