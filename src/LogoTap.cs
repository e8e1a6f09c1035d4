/*
 * Loads the scene numbered levelToLoad through the first SceneFader found, triggered by a tap or
 * by the scenario end event. Taps are ignored until a delayed callback started in Start unlocks
 * them, and the load is requested at most once.
 */
using Beldero.Utils;
using UnityEngine;

public class LogoTap : MonoBehaviour
{
    private bool __lockProcess;
	public int levelToLoad = 1;
    /// <summary>
    /// Starts true so taps and end events do nothing until the callback in Start clears it.
    /// </summary>
    private bool __lockTap = true;

    void DoTap()
    {
        if (__lockTap)
        {
            return;
        }

        if (__lockProcess)
        {
            return;
        }
        // Set before looking up the fader, so later taps stay ignored even when no fader exists.
        __lockProcess = true;        
        var sceneFader = SceneObjects.FirstComponent<SceneFader>();
        if (sceneFader != null)
            sceneFader.LoadScene(levelToLoad);
    }

    void OnEndScenario()
    {
        DoTap();
    }

    void Awake()
    {
        var col = GetComponent<BoxCollider>();

        if (col)
        {
            col.enabled = true;
        }
    }

    // Use this for initialization
    void Start () {
        Application.targetFrameRate = 60;
        var appState = AppState.instance;
        var input = InputMT.Instance;

        Messenger.AddListener(ScenarioStages.Stage_End.EventName, OnEndScenario);

        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () => {
            __lockTap = false;
        }));
	}

    void OnMouseDownMT()
    {
        DoTap();
    }

    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey(ScenarioStages.Stage_End.EventName))
            Messenger.RemoveListener(ScenarioStages.Stage_End.EventName, OnEndScenario);
    }
}
