/*
 * Builds the objects that the scripts expect and loads them the way the engine does. First it
 * creates the camera, the GameManager, two image targets (each with a hidden model, lights and
 * music), the dragon's tap textures, and a canvas holding a menu, an info panel and a video panel.
 * Every field is wired before Engine.Load, so Awake and OnEnable see a complete scene, and one
 * frame then runs Start. The public fields give the start and the tests direct handles. Child, Run
 * and Gesture are the helpers that drive the scene afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// The scene that the scripts expect, loaded as the engine loads it: objects and fields first, then
/// Awake and OnEnable. The start and the tests both build it here.
/// </summary>
public class Scene
{
	/// <summary>
	/// Seconds per frame: Run and Gesture advance time in these steps, 50 frames a second.
	/// </summary>
	public const float Step = 0.02f;

	public Camera m_camera;
	public ImageTargetBehaviour[] m_targets = new ImageTargetBehaviour[2];
	public ModelControl[] m_models = new ModelControl[2];
	public Material m_material;
	public TempPanelControl m_panel;
	public TweenPosition m_menu;
	public TweenPosition[] m_pages;
	public Button m_back;
	public Button m_record;
	public Button m_stop;
	public Text m_timer;
	public GameObject m_mainUpUI;

	public Scene()
	{
		// A new run: the scripts' statics start afresh, as when the app starts.
		Engine.Reset();
		// Statics outlive a Scene, and each test builds a new Scene in the same process, so every
		// shared flag is put back here.
		GameManager.m_isMenuPanelOn = GameManager.m_isModelExist = GameManager.m_isIdentifyModel = false;
		GameManager.m_target = null;
		KeepCameraFocus.m_isFrontCamera = Application.isEditor = false;
		ModelControl.canModelInControl = true;

		// The camera looks along +x: right is -z, up is +y.
		m_camera = new GameObject("ARCamera").AddComponent<Camera>();
		m_camera.transform.eulerAngles = new Vector3(0, 90, 0);
		new GameObject("GameManager").AddComponent<GameManager>();

		string[] names = { "Dragon", "Tower" };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject target = new GameObject(names[i]);
			// Dragon at (6, 0, 0) and Tower at (6, 0, 3), both ahead of the camera along +x.
			target.transform.localPosition = new Vector3(6, 0, i*3);
			m_targets[i] = target.AddComponent<ImageTargetBehaviour>();
			m_targets[i].TrackableName = names[i];
			StateTrackerControl tracker = target.AddComponent<StateTrackerControl>();
			GameObject model = Child(target, names[i] + "Model");
			// Renderer, collider, gyroscope and control all start off, so the model is hidden and
			// inert until its target is reported.
			model.AddComponent<Renderer>().enabled = false;
			model.AddComponent<Collider>().enabled = false;
			model.AddComponent<Animator>();
			model.AddComponent<GSensorContoller>().enabled = false;
			m_models[i] = model.AddComponent<ModelControl>();
			m_models[i].enabled = false;
			m_models[i].m_isCmeraRotate = true;
			// EnablingFacesTheCameraAndDisablingPutsTheModelBack expects the held model's offset
			// to become this (0, 0, 5), and resetPos to return to it.
			m_models[i].m_oldPosToCamera = new Vector3(0, 0, 5);
			m_models[i].m_startRotation = new Vector3(0, 180, 0);
			Child(model, "Voice").AddComponent<AudioSource>();
			Child(model, "Sparks").AddComponent<ParticleSystem>();
			tracker.m_ShowingTarget = model;
			tracker.m_isTargetFollow = true;
			tracker.m_styRot = new Vector3(0, 90, 0);
			tracker.m_lights = Child(target, "Lights");
			tracker.m_BgMusic = Child(target, "Music").AddComponent<AudioSource>();
		}

		// A tap on the dragon cycles three textures.
		SelfMotion tap = m_models[0].gameObject.AddComponent<SelfMotion>();
		tap.m_isCanChangeColor = true;
		tap.m_listTexture = new[] { "Red", "Green", "Blue" }.Select(n => new Texture { name = n }).ToArray();
		// The material starts on the first texture, Red.
		tap.m_materialChange = m_material = new Material { mainTexture = tap.m_listTexture[0] };

		GameObject canvas = new GameObject("Canvas");
		// The reference resolution matches the default Screen size of 1024 by 768.
		canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1024, 768);
		m_menu = Child(canvas, "Menu").AddComponent<TweenPosition>();
		// With duration 0.5 s, five frames give the tween a factor of 5*0.02/0.5 = 0.2, which puts
		// the menu at x 60, the value PanelSlidesInAndOut checks.
		m_menu.to = new Vector3(300, 0, 0);
		GameObject panel = Child(canvas, "InfoPanel");
		m_panel = panel.AddComponent<TempPanelControl>();
		m_panel.m_twPos = panel.AddComponent<TweenPosition>();
		m_panel.m_menuTwnPos = m_menu;
		m_panel.m_btnBack = m_back = Child(panel, "Back").AddComponent<Button>();
		m_panel.m_listPages = m_pages = Enumerable.Range(1, 3).Select(n => Child(panel, "Page" + n).AddComponent<TweenPosition>()).ToArray();
		// TweenPosition moves only while enabled, so all four stay still until PlayForward or
		// PlayReverse turns one on.
		foreach (TweenPosition tween in m_pages.Append(m_menu).Append(m_panel.m_twPos))
		{
			tween.enabled = false;
		}
		// Load wakes only active and enabled behaviours, so the panel's scripts wait until
		// something activates the panel.
		panel.SetActive(false);

		VedioPanelControl video = Child(canvas, "VideoPanel").AddComponent<VedioPanelControl>();
		video.m_btnVedio = m_record = Child(video.gameObject, "Record").AddComponent<Button>();
		video.m_btnIsOnVedio = m_stop = Child(video.gameObject, "Stop").AddComponent<Button>();
		video.m_txtTimer = m_timer = Child(video.gameObject, "Timer").AddComponent<Text>();
		video.m_MainUpUI = m_mainUpUI = Child(canvas, "MainUpUI");
		video.m_muenuUI = Child(canvas, "MenuUI");
		video.m_hideUI = Child(canvas, "HideUI");

		// Load comes after every field is set. The one frame then runs Start for each active
		// behaviour before the caller acts.
		Engine.Load();
		Engine.Frame(Step);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static void Run(float seconds)
	{
		// Rounding turns seconds into whole frames (0.5 s is 25 frames and 10.1 s is 505) without
		// losing a frame to float error in the division.
		for (int i = 0; i < System.MathF.Round(seconds/Step); i++)
		{
			Engine.Frame(Step);
		}
	}

	// Fingers that touch down at (x, y), then move by (dx, dy) each frame; then they lift for a frame.
	public static void Gesture(int frames, params (float x, float y, float dx, float dy)[] fingers)
	{
		// frames + 1 touching frames: frame 0 is Began with zero delta, and frame i sits at start
		// + i*(dx, dy). Gesture(2, (399, 300, 16, -16)) passes through 399, 415 and 431 and ends
		// at y 268.
		for (int i = 0; i <= frames; i++)
		{
			Input.touches = fingers.Select(f => new Touch
			{
				phase = i == 0 ? TouchPhase.Began : f.dx == 0 && f.dy == 0 ? TouchPhase.Stationary : TouchPhase.Moved,
				position = new Vector2(f.x + f.dx*i, f.y + f.dy*i),
				deltaPosition = i == 0 ? Vector2.zero : new Vector2(f.dx, f.dy)
			}).ToArray();
			Engine.Frame(Step);
		}
		// The lift frame clears the touches; the mouse position stays where the first finger was.
		Input.touches = new Touch[0];
		Engine.Frame(Step);
	}
}
