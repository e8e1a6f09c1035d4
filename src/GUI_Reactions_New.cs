/*
 * Drives the drawing scene's on-screen buttons: each frame it reads which sprite widget was
 * pressed and dispatches on the text after ':' in the widget's name (color, home, cheat, prev,
 * next, drawing, dancing, arrow). Start walks the GUI hierarchy once to collect color swatches,
 * random-color children and the prev/next arrows. Update then keeps arrow states, swatch sizes and
 * the random-color emitter in step with the scenario stage. Color names such as ':color=255,0,0'
 * are parsed into the marker color of ContourAnalyzisSettings. The home path counts presses in
 * PlayerPrefs to choose between a rating popup and fading to scene 2, with __unlock_home keeping
 * the scene load from running twice.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Beldero.Utils;

[MonoBehaviourSingleton(false, false, false, OnlyActive = true, AutoCreate = false)]
public class GUI_Reactions_New : MonoBehaviourSingleton <GUI_Reactions_New>
{
	/// <summary>
	/// Swatch widgets found in Start, sorted by name; a swatch's index here fixes its resting z as
	/// -(index+1).
	/// </summary>
	private List<WidgetWobbleReaction> color_wobbles = new List<WidgetWobbleReaction>();
	/// <summary>
	/// Target ExtraScale for the selected swatch and the shown random color; every other swatch
	/// eases back to 1.
	/// </summary>
	public float ColorSizeSelected = 1.3f;
	/// <summary>
	/// Easing speed: each frame closes min(1, rate*dt) of the remaining gap, e.g. 12 at 60 fps
	/// gives 0.2 per frame.
	/// </summary>
	public float ColorSizeRate = 12f;
	/// <summary>
	/// Minimum seconds between accepted prev/next presses; one timer is shared by both arrows.
	/// </summary>
	public float ArrowRefractoryTime;
	private float ArrowRefractoryTime_Next;
	public bool HideCheatButton;
	
	/// <summary>
	/// Screenshot button, the collision mode it gets back when re-enabled, and its 'off' image.
	/// </summary>
	private SpriteGUIWidget screenshot_widget;
	private SpriteGUIWidget.CollisionModes screenshot_collision;
	private GameObject screenshot_widget_off;

	public AudioClip Sound_Home,
		Sound_Photo,
		Sound_Replay,
		Sound_PrevNext,
		Sound_RandomColor,
		Sound_Color,
		Sound_Eraser;

	public GameObject PlayBtns;

	/// <summary>
	/// Frame number after which a requested random-color selection runs; -1 means none is pending.
	/// </summary>
	private int trigger_random_color_allowed = -1;

	public GameObject GetFullBtn;
	private Screenshotter screenshotter;
	private SceneFader scene_fader;

	private WidgetWobbleReaction color_wobble_active;
	/// <summary>
	/// The swatch the delayed random request reselects; the eraser never lands here.
	/// </summary>
	private WidgetWobbleReaction last_selected_noneraser;

	public ParticleSystem random_emitter;
	private WidgetSwirlReaction random_color_swirl;

	/// <summary>
	/// Shows the arrow's own renderer when state is true and its child 'off' object otherwise;
	/// arrows without an 'off' child are left untouched, and force is not read.
	/// </summary>
	private void SetArrowState (GameObject arrow, GameObject arrow_off, bool state, bool force = false)
	{	
		if (arrow_off != null)
		{	
			arrow_off.SetActive(!state);
			arrow.GetComponent <Renderer>( ).enabled = state;
		}
	}

	/// <summary>
	/// Static hook for ScenarioStages.GuiReactionTriggerNext: plays the next arrow's wobble and
	/// sound without calling NextSequence, and resets _roma_is_first_time so the next parsed color
	/// is not announced by voice.
	/// </summary>
	public static void TriggerButton_Next ()
	{
		if (Instance != null)
		{	
			Instance._roma_is_first_time = true;
			var wobble = Instance.ArrowNext.GetComponent <WidgetWobbleReaction>( );
			wobble.TriggerReaction( );

			ScenarioUtils.PlaySound(Instance.Sound_PrevNext, 1f, 1f, false, false, null, null);
		}
	}

	GameObject _activeGO;
	private bool _roma_is_first_time;
	void Start()
	{
		GameObject mainGO = GameObject.Find("MainSceneObject");
		Transform[] transforms = mainGO.GetComponentsInChildren<Transform>();
		
		foreach (Transform t in transforms) {
			_activeGO = transforms[0].gameObject;
			Debug.Log(_activeGO.name);
		}
		
		var controller = SpriteGUIController.Instance;
		var c2p = ContourAnalyzisSettings.Instance;

		// Walks every descendant of the sprite GUI root and classifies it by name: ':color=' marks
		// a swatch, names ending ':prev', ':next', ':home' or ':cheat' mark buttons.
		ObjectUtils.WalkHierarchy (controller.transform, child => 
		{	var name = child.name;

			if (name.Contains (":color=")) 
			{	
				// The random swatch's ':color=' children are the colors it cycles through; they
				// start hidden and SelectRandomColor shows one at a time.
				if (name.EndsWith("random"))
				{	
					random_color_swirl = child.GetComponent <WidgetSwirlReaction>();
					foreach (Transform color in child)
					{	
						if (! color.name.Contains (":color="))
							continue;

						color.gameObject.SetActive (false);
						random_colors.Add (color.gameObject);
					}
				}

				var wobble = child.GetComponent <WidgetWobbleReaction>( );
				if (wobble != null)
					color_wobbles.Add (wobble);
			}
		
			else if (name.EndsWith (":prev"))
			{	
				ArrowPrev = child.gameObject;
				// The first child, if any, is the unavailable image that SetArrowState swaps in.
				if (child.childCount != 0)
					ArrowPrevOff = child.GetChild (0).gameObject;
				WobblePrev = ArrowPrev.GetComponent <WidgetWobbleReaction> ();
			} 
				
			else if (name.EndsWith (":next"))
			{	
				ArrowNext = child.gameObject;
				if (child.childCount != 0)
					ArrowNextOff = child.GetChild (0).gameObject;
				WobbleNext = ArrowNext.GetComponent <WidgetWobbleReaction> ();
			} 

			else if (name.EndsWith (":home"))
			{	
				var home = child.GetComponent <WidgetWobbleReaction> ();
			}

			else if (name.EndsWith (":cheat"))
			{
				var cheat = child.GetComponent <WidgetWobbleReaction> ();
				// With HideCheatButton set, the cheat widget is disposed, so the 'cheat' case in
				// Update can no longer be hit through it.
				if (HideCheatButton)
					ObjectUtils.Dispose (child);
			}
		}, true);

		// Sorting by name makes swatch order, and with it their z stacking, follow the names
		// rather than hierarchy order.
		color_wobbles.Sort ((wobble0, wobble1) => 
			{	return string.Compare (wobble0.name, wobble1.name);	});
		UpdateColorWobblesZOrder ();

		// Without dedicated random children, the ordinary swatches (minus eraser and the random
		// one) become the pool; the flag then stops UnselectRandomColor from hiding them.
		if (random_colors.Count == 0)
		{	use_wobbles_as_random_colors = true;
			foreach (var wobble in color_wobbles)
			{	if (wobble.name.EndsWith ("eraser"))
					continue;
				if (wobble.name.EndsWith ("random"))
					continue;
				random_colors.Add (wobble.gameObject);
			}
		}

		if (c2p != null)
		{	ParseColor (":=255,255,255,0", play_sound: false);
			if (random_color_swirl != null)
				SelectColor (random_color_swirl.GetComponent <WidgetWobbleReaction>());
		}

		// Both arrows start shown as unavailable; Update sets their real state from the first
		// frame on.
		SetArrowState (ArrowPrev, ArrowPrevOff, false, force: true);
		SetArrowState (ArrowNext, ArrowNextOff, false, force: true);

		SetScreenshotActive (true);
		screenshotter = SceneObjects.FirstComponent <Screenshotter> (includeInactive: true, allowFail: true);
		scene_fader = SceneObjects.FirstComponent <SceneFader> (includeInactive: true, allowFail: true);
	}

	/// <summary>
	/// The widget is enabled only when requested and Screenshotter.ScreenshotEncodingState is 0;
	/// otherwise it loses collision and its 'off' renderer shows instead.
	/// </summary>
	void SetScreenshotActive (bool state)
	{
		if (screenshot_widget == null)
			return;
			
		state &= Screenshotter.ScreenshotEncodingState == 0;
		if (state)
		{	
			screenshot_widget.CollisionMode = screenshot_collision;
			screenshot_widget.GetComponent <Renderer>( ).enabled = true;
			if (screenshot_widget_off != null)
				screenshot_widget_off.GetComponent <Renderer>( ).enabled = false;
		}else
		{	
			screenshot_widget.CollisionMode = SpriteGUIWidget.CollisionModes.None;
			screenshot_widget.GetComponent <Renderer>().enabled = false;
			if (screenshot_widget_off != null)
				screenshot_widget_off.GetComponent <Renderer>( ).enabled = true;
		}
	}

	// Use this for initialization
	void Awake()
	{
		// Paired with the removals in OnDestroy; three messages go straight to home_now, while the
		// Esc message goes through homeButton's rating logic.
		Messenger.AddListener("CloseRateUs", home_now);
		ScenarioStages.GuiReactionTriggerNext += TriggerButton_Next;
		_roma_is_first_time = true;
		Messenger.AddListener("Esc_Button_Home", homeButton);
		Messenger.AddListener("Rate_App_Close", home_now);
		Messenger.AddListener("mg_pgSuccess", home_now);

		ScenROOT = GameObject.Find("MainSceneObject");
		_btnHome = GameObject.Find("01_button:home");
		_uiContainer = GameObject.Find("UIContainer");

		// Clears any leftover request so Update does not schedule a random pick on the first
		// frame.
		ScenarioStages.Stage_Draw.trigger_random_color = false;
	}

    /// <summary>
    /// Decides from PlayerPrefs counters whether a home press shows the rating popup or leaves at
    /// once; offline it always leaves. The popup is only possible when reviewState and the scenario
    /// variable [enddraw] are both true.
    /// </summary>
    private void homeButton()
    {
	    PlayerPrefs.SetInt("FerstInit", 0);
        Messenger.Broadcast<string>("scenariopoint", "stoppoint");
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
	        // reviewState holds when the ReviewButton key is absent or not positive and
	        // ReviewRequestProxy allows a request.
	        bool reviewState = (!PlayerPrefs.HasKey("rennovia_" + typeof(ReviewButton).Name) || PlayerPrefs.GetInt("rennovia_" + typeof(ReviewButton).Name) <= 0) && ReviewRequestProxy.CanRequestReview();
	        
	        bool enddraw =  ScenarioPlayer.GetBoolVar("[enddraw]", false, defValIfNotDefined: false);
	        // The drawing* or arrow* counters are updated depending on [enddraw]; the *Cross
	        // values are only decremented when their key exists, while the *InAppBanCh values
	        // start at 1 and then grow by one.
	        if (enddraw)
	        {
		        PlayerPrefs.SetInt("CountPers", PlayerPrefs.GetInt("CountPers", 0) + 1);
		        
		        if (PlayerPrefs.HasKey("drawingBannerCross"))
		        {
			        PlayerPrefs.SetFloat("drawingBannerCross", PlayerPrefs.GetFloat("drawingBannerCross") - 1);
		        }
		        
		        if (PlayerPrefs.HasKey("drawingInAppBanCh"))
		        {
					PlayerPrefs.SetFloat("drawingInAppBanCh", PlayerPrefs.GetFloat("drawingInAppBanCh") + 1);
		        }
		        else
		        {
						PlayerPrefs.SetFloat("drawingInAppBanCh", 1f);
		        }
	        }
	        else
	        {
		        // arrowBannerCross is only decremented when AllPack is also unlocked.
		        if (PlayerPrefs.HasKey("arrowBannerCross") && InAppProducts.instance.GetUnlock("AllPack"))
		        {
			        PlayerPrefs.SetFloat("arrowBannerCross", PlayerPrefs.GetFloat("arrowBannerCross") - 1);
		        }
		        
		        if (PlayerPrefs.HasKey("arrowInAppBanCh"))
		        {
			        PlayerPrefs.SetFloat("arrowInAppBanCh", PlayerPrefs.GetFloat("arrowInAppBanCh") + 1);
		        }
		        else
		        {
			        PlayerPrefs.SetFloat("arrowInAppBanCh", 1f);
		        }
	        }
	        
	        if (!(reviewState && enddraw))
	        {
		        home_now();
		        return;
	        }
	        
            // FirstRate defaults to 2: the first eligible press stores 1 and goes home, the second
            // stores 0 and shows the popup. After that Chancer counts presses until it reaches
            // ViewRate (default 4); ShowOldRate resets Chancer to 0.
            int firstRate = PlayerPrefs.GetInt("FirstRate", 2);
            if (firstRate > 0)
            {
	            if (firstRate - 1 == 0)
	            {
		            PlayerPrefs.SetInt("FirstRate", 0);
		            ShowRate();
	            }
	            else
	            {
		            PlayerPrefs.SetInt("FirstRate", firstRate - 1);
		            // Opens home_now's latch on this path before calling it.
		            __unlock_home = true;
		            home_now();
	            }
            }
            else
            {
	            if (PlayerPrefs.HasKey("Chancer"))
	            {
		            PlayerPrefs.SetInt("Chancer", PlayerPrefs.GetInt("Chancer") + 1);
	            }
	            else
	            {
		            PlayerPrefs.SetInt("Chancer", 1);
	            }

	            if (PlayerPrefs.GetInt("Chancer") >= PlayerPrefs.GetInt("ViewRate", 4))
		            ShowRate();
	            else
		            home_now();
            }
        }
        else
        {
            home_now();
        }
    }

    /// <summary>
    /// Hides the play, full-version and home buttons, destroys _activeGO, fades all audio, then
    /// places the rating prefab 9 units in front of the main camera.
    /// </summary>
    private void ShowOldRate()
    {
        GetFullBtn.SetActive(false);
        PlayBtns.SetActive(false);
        Destroy(_activeGO);
        AudioController.FadeAll(0.5f, 0f);
        _btnHome.SetActive(false);

        GameObject go = Instantiate(RateAppMenu);
        Camera camera = Camera.main;

        go.transform.position = camera.transform.position + Vector3.forward * 9;
        Vector3 scl = go.transform.localScale;
        // Scales with the orthographic size relative to 768, e.g. size 384 halves x and y; z is
        // pinned to 1.
        scl *= camera.orthographicSize / 768f;
        scl.z = 1;
        go.transform.localScale = scl;
        PlayerPrefs.SetInt("Chancer", 0);

        // Dims GUI meshes to 30% grey and sets the canvas and drawing zone renderQueue to -1,
        // which in Unity means the shader's own queue.
        setGUIColor(new Color(0.3f, 0.3f, 0.3f, 1f));
        setRendererQUEUE(-1);
    }

    /// <summary>
    /// Same layout as ShowOldRate using SecondRateAppMenu, but without dimming the GUI or changing
    /// render queues.
    /// </summary>
    private void ShowIOSRate()
    {
        GetFullBtn.SetActive(false);
        PlayBtns.SetActive(false);
        Destroy(_activeGO);
        AudioController.FadeAll(0.5f, 0f);
        _btnHome.SetActive(false);

        GameObject go = Instantiate(SecondRateAppMenu);
        Camera camera = Camera.main;

        go.transform.position = camera.transform.position + Vector3.forward * 9;
        Vector3 scl = go.transform.localScale;
        scl *= camera.orthographicSize / 768f;
        scl.z = 1;
        go.transform.localScale = scl;
        PlayerPrefs.SetInt("Chancer", 0);
    }

    private void ShowRate()
    {
	    ShowOldRate();
    }

    private void setGUIColor(Color c)
    {
        // Reading .material gives each renderer its own material instance, so the tint leaves
        // shared materials alone.
        MeshRenderer[] rends = guiElements_parent.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer rend in rends)
        {
            rend.material.color = c;
        }
    }

    private void setRendererQUEUE(int queue)
    {
        // Either object may be absent; each is skipped when GameObject.Find returns null.
        GameObject canvasGO = GameObject.Find("CanvasCoordSystem");
        GameObject draw_zone = GameObject.Find("<DrawingZone>");
        if (canvasGO!=null)
        {
            MeshRenderer[] rends = canvasGO.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer rend in rends)
            {
                rend.material.renderQueue = queue;
            }
        }


        if (draw_zone != null)
        {
            MeshRenderer draw_zone_rend = draw_zone.GetComponent<MeshRenderer>();
            draw_zone_rend.material.renderQueue = queue;
        }
    }

    /// <summary>
    /// __unlock_home acts as a one-shot latch: the first call disables the scenario player, plays
    /// the home sound, starts a fade and loads scene index 2 after 0.75 s, and calls during that
    /// wait do nothing. The latch reopens just before LoadScene.
    /// </summary>
    private void home_now()
    {
        if (__unlock_home)
        {
            __unlock_home = false;

            if (ScenROOT != null)
            {
                ScenarioPlayer scenPlayer = ScenROOT.GetComponentInChildren<ScenarioPlayer>(false);
                if (scenPlayer != null)
                {
                    scenPlayer.enabled = false;
                }
            }

            ScenarioUtils.PlaySound(Sound_Home, 1f, 1f, false, false, null, null);
            ScenarioStages.Stage_Draw.OnLevelWasLoaded();

            // Undoes the grey tint that ShowOldRate may have applied.
            setGUIColor(Color.white);

            Fading.instance.BeginFade(1);
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.75f, () =>
            {
                Resources.UnloadUnusedAssets ();
                __unlock_home = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene(2);
            }));
        }
    }

    void OnDestroy()
    {
        // Each removal runs only when Messenger.eventTable has the event's key.
        if (Messenger.eventTable.ContainsKey("CloseRateUs"))
        {
            Messenger.RemoveListener("CloseRateUs", home_now);
        }

        if (Messenger.eventTable.ContainsKey("Esc_Button_Home"))
        {
            Messenger.RemoveListener("Esc_Button_Home", homeButton);
        }

        if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
        {
            Messenger.RemoveListener("Rate_App_Close", home_now);
        }

        if (Messenger.eventTable.ContainsKey("mg_pgSuccess"))
        {
            Messenger.RemoveListener("mg_pgSuccess",home_now);
        }
        ScenarioStages.GuiReactionTriggerNext -= TriggerButton_Next;
    }

    void Update()
	{	var c2p = ContourAnalyzisSettings.Instance;
		WidgetWobbleReaction wobble;

		// Runs a pending random request: requested on frame 100, the value is 102 and this fires
		// on frame 103. It reselects the last non-eraser swatch and, if that is the random
		// selector, restarts its swirl.
		if (trigger_random_color_allowed > 0 && Time.renderedFrameCount > trigger_random_color_allowed)
		{	trigger_random_color_allowed = -1;
			SelectColor (last_selected_noneraser);
			if (random_selector_is_active)
				random_color_swirl.TriggerReaction ( );
		}

		// If you need to trigger random color and when you mark up a figure to make this coloring random() you need to do
		// ScenarioStages.Stage_Draw.trigger_random_color = true;

		if (ScenarioStages.Stage_Draw.trigger_random_color)
		{	trigger_random_color_allowed = Time.renderedFrameCount + 2;
			ScenarioStages.Stage_Draw.trigger_random_color = false;
		}
		
		// Re-enables the screenshot widget once encoding has finished.
		if (screenshot_widget != null)
			if (screenshot_widget.CollisionMode == SpriteGUIWidget.CollisionModes.None
				&& Screenshotter.ScreenshotEncodingState == 0)
				SetScreenshotActive (true);

		// The particle emitter follows the swirl: it plays while the swirl reacts and stops
		// otherwise.
		if (random_emitter != null)
		{
			if (random_color_swirl.IsReacting && ! random_emitter.isPlaying)
				random_emitter.Play( );
			else if (! random_color_swirl.IsReacting && random_emitter.isPlaying)
				random_emitter.Stop( );
		}

		// During transitionary states both arrows count as unavailable, which also locks their
		// wobbles.
		var isTransitionaryState = ScenarioStages.Stage_Draw.IsTransitionaryState;
		var prevIsPossible = ScenarioStages.Stage_Draw.PrevIsPossible;
		var nextIsPossible = ScenarioStages.Stage_Draw.NextIsPossible;
		prevIsPossible = prevIsPossible&&!isTransitionaryState;
		nextIsPossible = nextIsPossible&&!isTransitionaryState;
		SetArrowState (ArrowPrev, ArrowPrevOff, state: prevIsPossible);
		SetArrowState (ArrowNext, ArrowNextOff, state: nextIsPossible);
		if (WobblePrev != null)
			WobblePrev.Locked = ! prevIsPossible;
		if (WobbleNext != null)
			WobbleNext.Locked = ! nextIsPossible;

		var mouse = MouseEmulator.Instance;
		var widget_under_mouse = SpriteGUIController.Instance.WidgetUnderMouse;
		if (widget_under_mouse != null && mouse.GetButtonDown(0))
		{	var name = widget_under_mouse.name;
			// For '01_button:color=255,0,0' widget_sub becomes 'color' and widget_val '255,0,0';
			// without '=' widget_val is empty and widget_sub keeps the text after ':'; without ':'
			// widget_sub is empty and matches no case.
			var widget_sub = SplitStr (ref name, ":");
			var widget_val = SplitStr (ref widget_sub, "=");
			wobble = widget_under_mouse.GetComponent <WidgetWobbleReaction> ();

			if (widget_sub != null)
			{	switch (widget_sub)
				{	
					case "color":
						if (c2p != null)
							SelectColor (wobble);
						break;
					case "home":
						homeButton ();
						break;		
					case "cheat":
						// Finishes every enabled, living ContourDrawable through AutoWin and
						// zeroes the zone fade and accept delay.
						if (c2p != null)
						{	foreach (var dwbl in SceneObjects.Components <ContourDrawable>(true))
							{	if (! dwbl.enabled)
									continue;
								if (! dwbl.IsLiving)
									continue;
								dwbl.AutoWin ();
							}
							c2p.ZoneFadeDuration = 0f;
                            c2p.DelayBeforeAccept = 0f;
						}
						break;
					case "prev":
						// Accepted only when the arrow is possible and the shared refractory time
						// has passed; the arrow-specific zone fade duration is set before the
						// sequence steps.
						if (prevIsPossible && Time.time > ArrowRefractoryTime_Next)
						{
							ScenarioUtils.PlaySound (Sound_PrevNext, 1f, 1f, false, false, null, null);
							
							ArrowRefractoryTime_Next = Time.time + ArrowRefractoryTime;
							c2p.ZoneFadeDuration = c2p.ZoneFadeDurationArrow;
							ScenarioStages.Stage_Draw.PrevSequence( );
						}
						break;
					case "next":
						if (nextIsPossible && Time.time > ArrowRefractoryTime_Next)
						{
							ScenarioUtils.PlaySound (Sound_PrevNext, 1f, 1f, false, false, null, null);
							
							ArrowRefractoryTime_Next = Time.time + ArrowRefractoryTime;
							c2p.ZoneFadeDuration = c2p.ZoneFadeDurationArrow;
							ScenarioStages.Stage_Draw.NextSequence( );
						}
						break;
					case "drawing":
						// __unlock_mode blocks repeated drawing/dancing taps for 2 seconds while
						// the fade runs; the tap itself is only recorded in ChooseScriptMini.
						if (__unlock_mode)
						{
							__unlock_mode = false;
							Fading.instance.BeginFade(1);
							this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(2, () =>
							{
								__unlock_mode = true;
							}));
							ScenarioUtils.PlaySound(Sound_Replay, 1f, 1f, false, false, null, null);
							ChooseScriptMini.TapDrawing = true;
						}

						break;
					case "dancing":
						if (__unlock_mode)
						{
							__unlock_mode = false;
							Fading.instance.BeginFade(1);
							this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(2, () =>
							{
								__unlock_mode = true; 
							}));
							ScenarioUtils.PlaySound(Sound_Replay, 1f, 1f, false, false, null, null);
							ChooseScriptMini.TapDancing = true;		
						}

						break;
					case "arrow":
						// Only plays the home sound, at most once per 2 seconds; since it closes
						// the same latch, home_now also does nothing during that time.
						if (__unlock_home)
						{
							__unlock_home = false;
							StartCoroutine(MgCoroutineHelper.WaitThenCallback(2, () =>
							{
								__unlock_home = true;
							}));
							ScenarioUtils.PlaySound(Sound_Home, 1f, 1f, false, false, null, null);	
						}
						break;
				}
			}
		}

		if (c2p != null)
		{
			// When the swirl finishes, a new random color is drawn; while it spins, the shown
			// random color is hidden. Without a swirl the random state is cleared every frame.
			if (random_color_swirl != null)
			{	
				if (random_color_swirl.ReactionEnded)
					SelectRandomColor ( );
				else if (random_color_swirl.IsReacting)
					UnselectRandomColor ( );
			}else
				UnselectRandomColor ( );
			

			var dt = Mathf.Min (Time.deltaTime, Time.maximumDeltaTime);
			// Picks which random_colors entry also counts as selected: random_color_id_active when
			// the random swatch is active, 0 when no swatch is active, -1 for any other swatch.
			int active_color_id = random_color_id_active;
			if (color_wobble_active == null)
				active_color_id = 0;
			else if (! color_wobble_active.name.EndsWith ("random"))
				active_color_id = -1;
			foreach (var color_wobble in color_wobbles)
			{	
				bool is_active;
				is_active = color_wobble == color_wobble_active;
				is_active |= active_color_id >= 0
					&& color_wobble.gameObject == random_colors [active_color_id];

				float is_active_scale = is_active ? ColorSizeSelected : 1f;

				var t = Mathf.Clamp01 (ColorSizeRate * dt);
				color_wobble.ExtraScale = Vector2.Lerp (color_wobble.ExtraScale, Vector2.one * is_active_scale, t);
			}
		}
	}

	/// <summary>
	/// True only when the active swatch is the random selector's own object.
	/// </summary>
	bool random_selector_is_active
	{	get
		{	if (color_wobble_active == null)
				return false;
			return color_wobble_active.gameObject == random_color_swirl.gameObject;
		}
	}

	bool random_color_visible;
	/// <summary>
	/// random_color_used marks colors drawn in the current round; random_color_id is the last drawn
	/// index and random_color_id_active is that index only while it is shown.
	/// </summary>
	bool[] random_color_used;
	int random_color_id = -1, random_color_id_active = -1;
	int eraser_select_counter = 0;
	/// <summary>
	/// __unlock_home guards home_now and the arrow case; __unlock_mode guards drawing and dancing.
	/// </summary>
	bool __unlock_home = true,
		__unlock_mode = true;
	private List <GameObject> random_colors = new List <GameObject> ( );
	bool use_wobbles_as_random_colors;
	WidgetWobbleReaction WobblePrev,
		WobbleNext;
	GameObject
		ArrowPrev,
		ArrowPrevOff,
		ArrowNext,
		ArrowNextOff;

	/// <summary>
	/// Always clears the active id, but hides the random children only when one was drawn and is
	/// still visible; pooled ordinary swatches are never hidden.
	/// </summary>
	void UnselectRandomColor ()
	{	
		random_color_id_active = -1;

		if (random_color_id < 0)
			return;
		if (! random_color_visible)
			return;

		random_color_visible = false;
		if (! use_wobbles_as_random_colors)
			for (int i = 0; i < random_colors.Count; ++i)
				random_colors [i].SetActive(false);
	}

	/// <summary>
	/// Draws without repeats until every color has been used once, then starts a new round. Runs
	/// only while the random selector is active and the pool is non-empty.
	/// </summary>
	void SelectRandomColor ()
	{	
		if (random_colors.Count == 0)
			return;
		if (! random_selector_is_active)
			return;

		UnselectRandomColor ();

		int random_colors_count = random_colors.Count;
		if (random_color_used == null)
			random_color_used = new bool [random_colors_count];
		int random_colors_used_count = 0;
		int random_color_id_inner;
		for (random_color_id_inner = 0; random_color_id_inner < random_colors_count; ++random_color_id_inner)
			if (random_color_used [random_color_id_inner])
				++random_colors_used_count;

		// On a full round all flags reset, but the last drawn color stays marked so it cannot come
		// up twice in a row; with 5 colors the next draw picks among the other 4.
		if (random_colors_used_count == random_colors_count)
		{	for (random_color_id_inner = 0; random_color_id_inner < random_colors_count; ++random_color_id_inner)
				random_color_used [random_color_id_inner] = false;
			random_color_used [random_color_id] = true;
			random_colors_used_count = 1;
		}

		var random_colors_unused_count = random_colors_count - random_colors_used_count;

		int random_choice = 0;
		// Random.Range with ints excludes the upper bound, so random_at is 0..unused-1. The loop
		// walks to that unused slot: with used [T,F,T,F,F] and random_at 1, index 1 is skipped and
		// index 3 chosen.
		int random_at = UnityEngine.Random.Range (0, random_colors_unused_count);
		for (int i = 0; i < random_colors_count; ++i)
			if (! random_color_used [i])
			{	if (random_at == 0)
				{	random_choice = i;
					break;
				}
				--random_at;
			}
		random_color_used [random_choice] = true;

		random_colors [random_choice].SetActive (true);
		random_color_visible = true;

		random_color_id = random_choice;
		random_color_id_active = random_color_id;
		ParseColor (random_colors [random_choice].name);

		// Pooled ordinary swatches have no separate child to show, so the drawn one is moved to
		// the top z instead.
		if (use_wobbles_as_random_colors)
		{	UpdateColorWobblesZOrder ();
			SetColorWobbleZOrder (random_colors [random_choice].transform, color_wobbles.Count + 1);
		}
		ScenarioUtils.PlaySound(Sound_RandomColor, 0.5f, 1f, false, false, null, null);
	}

	static void SetColorWobbleZOrder (WidgetWobbleReaction color_wobble, int z)
	{	SetColorWobbleZOrder (color_wobble.transform, z);
	}

	/// <summary>
	/// z is stored negated, so a higher order value gives a smaller localPosition.z.
	/// </summary>
	static void SetColorWobbleZOrder (Transform tfm, int z)
	{	var v = tfm.localPosition;
		v.z = - z;
		tfm.localPosition = v;
	}

	/// <summary>
	/// Each swatch gets z = -(index+1) in sorted order, e.g. the third gets -3; a selected one is
	/// then set to -(Count+1), lower than every resting value.
	/// </summary>
	void UpdateColorWobblesZOrder ()
	{	
		foreach (var color_wobble in color_wobbles)
		{	
			var index = color_wobbles.IndexOf (color_wobble);
			SetColorWobbleZOrder (color_wobble, index + 1);
		}
	}

	/// <summary>
	/// Moves the swatch past the resting stack, applies its color, and keeps it as
	/// last_selected_noneraser unless it is the eraser. Picking any swatch other than random hides
	/// the drawn random color.
	/// </summary>
	void SelectColor (WidgetWobbleReaction color_wobble)
	{	if (color_wobble == null)
			return;
		UpdateColorWobblesZOrder ();
		SetColorWobbleZOrder (color_wobble, color_wobbles.Count + 1);
		color_wobble_active = color_wobble;
		ParseColor (color_wobble.name);

		if (! color_wobble.name.EndsWith ("eraser"))
			last_selected_noneraser = color_wobble;

		if (! color_wobble.name.EndsWith ("random"))
			UnselectRandomColor ();
	}

	/// <summary>
	/// Reads the value after ':' and '=': 'random' and 'eraser' only switch MarkerIsEraser;
	/// anything else must be 'r,g,b' or 'r,g,b,a' decimal integers, alpha defaulting to 255.
	/// int.Parse throws on other text, and the byte casts keep only the low 8 bits.
	/// </summary>
	void ParseColor (string name, bool play_sound = true)
	{	

		var c2p = ContourAnalyzisSettings.Instance;
		var color_sub = SplitStr (ref name, ":");
		var color_val = SplitStr (ref color_sub, "=");
		
		// Nothing is applied without ContourAnalyzisSettings.
		if (c2p == null)
			return;
        if (color_val == "random")
        {   eraser_select_counter = 0;
            c2p.MarkerIsEraser = false;
        } else if (color_val == "eraser")
		{	
			// Counts consecutive eraser selections; any other color resets it.
			eraser_select_counter++;

			c2p.MarkerIsEraser = true;
			if (play_sound)
				ScenarioUtils.PlaySound(Sound_Eraser, 1f, 1f, false, false, null, null);
        }else{
			eraser_select_counter = 0;
			var rgba = color_val.Split(',');

			int rr = int.Parse (rgba[0]);
			int gg = int.Parse (rgba[1]);
			int bb = int.Parse (rgba[2]);
			int aa = (rgba.Length > 3) ? int.Parse (rgba[3]) : 255;

			c2p.MarkerColor = new Color32 (
				(byte)rr, (byte)gg, (byte)bb, (byte) aa
			);

			c2p.MarkerIsEraser = false;
            // The first color after Awake, Start or TriggerButton_Next is not announced by voice;
            // later ones may be.
            if (_roma_is_first_time)
            {
	            _roma_is_first_time = false;
            }
            else
            {
	            bool speak = true;
	            // The voice line plays only when the scenario variable [vol] is 1 and the voice
	            // group reports no sounds; RGB values must match a listed color exactly, and an
	            // unmatched color only logs a warning.
	            int vol = ScenarioPlayer.GetIntVar("[vol]", 1, false);
	            if ((vol == 1))
	            {
		            AudioController.Group group = AudioController.GetGroup(Audio.GroupName_Voice);
		            if (group != null) Debug.Log("group.name: " + group.name + "\ngroup.SoundsCount: " + group.SoundsCount);
		            if (group != null && group.SoundsCount != 0) { speak = false; }
		            if (speak)
		            {
			            string name_play = string.Empty;
			            if (rr == 166 && gg == 92 && bb == 41)
			            {
				            name_play = "BROWN";
			            }

			            if (rr == 255 && gg == 50 && bb == 170)
			            {
				            name_play = "PINK";
			            }

			            if (rr == 255 && gg == 0 && bb == 0)
			            {
				            name_play = "RED";
			            }

			            if (rr == 253 && gg == 246 && bb == 18)
			            {
				            name_play = "YELLOW";
			            }

			            if (rr == 0 && gg == 230 && bb == 0)
			            {
				            name_play = "GREEN";
			            }

			            if (rr == 0 && gg == 125 && bb == 255)
			            {
				            name_play = "BLUE";
			            }

			            if (rr == 178 && gg == 0 && bb == 178)
			            {
				            name_play = "VIOLET";
			            }

			            if (rr == 0 && gg == 0 && bb == 0)
			            {
				            name_play = "BLACK";
			            }

			            if (name_play != string.Empty)
			            {
				            if (AudioBundle.Instance != null)
					            Audio.PlaySound(
						            AudioBundle.Instance.GetAudioClip(
							            name_play),
						            1f, 1f, false, false, null, null
					            );
			            }
			            else
			            {
				            Debug.LogWarning("Bad path");
			            }
		            }
	            }
            }

            // The click sound follows any voice line unless play_sound is false.
            if (play_sound)
				ScenarioUtils.PlaySound(Sound_Color, 1f, 1f, false, false, null, null);
		}
	}

    /// <summary>
    /// Cuts ws at the first sep, returning the text after it and leaving the text before it in ws:
    /// 'a:b=c' with ':' returns 'b=c' and leaves 'a'. With no sep it returns an empty string and
    /// leaves ws unchanged.
    /// </summary>
    string SplitStr(ref string ws, string sep)
	{	
		var idx = ws.IndexOf (sep);
		if (idx < 0)
			return string.Empty;
		var rhs = ws.Substring (idx + sep.Length);
		ws = ws.Substring (0, idx);
		return rhs;
	}

	/// <summary>
	/// RateAppMenu is the prefab ShowOldRate instantiates; guiElements_parent is the root whose
	/// MeshRenderers setGUIColor tints.
	/// </summary>
	public GameObject RateAppMenu;
    public GameObject SecondRateAppMenu;
	public GameObject guiElements_parent;

    /// <summary>
    /// Looked up by name in Awake; home_now searches ScenROOT for the ScenarioPlayer it disables.
    /// </summary>
    private GameObject ScenROOT;
    private GameObject _btnHome;
    private GameObject _uiContainer;
}
