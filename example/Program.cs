/*
 * Builds a fresh Scene, then plays a fixed session through it and prints what each step left
 * behind. The session reports tracker statuses, sets gyroscope rates, held keys and touch
 * gestures, and clicks buttons, with the engine stepped in between. State carries from one step to
 * the next. The dragon is reported TRACKED then NOT_FOUND before its control, gyroscope and
 * gestures are read. The info panel is activated before the swipes and the back button. The video
 * panel's mode is switched before the second recording. Shown and Pages only read state and format
 * it for printing.
 */
using System;
using UnityEngine;
using Vuforia;
using Status = Vuforia.TrackableBehaviour.Status;

/// <summary>
/// The start: builds the scene, plays the engine's part frame by frame and feeds a short session
/// that reaches every job, printing what each did. The engine's log goes to standard error.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene scene = new Scene();
		ImageTargetBehaviour dragon = scene.m_targets[0], tower = scene.m_targets[1];
		ModelControl control = scene.m_models[0];
		Transform model = control.transform;

		// The tower goes from DETECTED straight to NOT_FOUND with no TRACKED report, so its model
		// is printed after a plain loss, which LostOtherwiseHidesTheModel expects to hide it.
		tower.Report(Status.DETECTED);
		tower.Report(Status.NOT_FOUND);
		Console.WriteLine("tower seen then lost: " + Shown(scene.m_models[1].gameObject));

		dragon.Report(Status.DETECTED);
		Console.WriteLine("dragon detected: " + Shown(model.gameObject) + $", facing {model.eulerAngles}, control {control.enabled}");
		// TRACKED then NOT_FOUND is the order the tests call holding the model, so the next line
		// reads GameManager's statics and the control's enabled state as they stand while the
		// model is held.
		dragon.Report(Status.TRACKED);
		dragon.Report(Status.NOT_FOUND);
		Console.WriteLine($"dragon lost after TRACKED: held {GameManager.m_isModelExist} for {GameManager.m_target.name}, control {control.enabled}");
		Console.WriteLine($"control on: offset {control.m_newPosToCamera}, facing {model.eulerAngles}, dragon gyroscope {control.GetComponent<GSensorContoller>().enabled}");
		// One frame passes before the tower is reported. HeldModelTurnsOtherRecognitionOff expects
		// that frame to turn the tower's recognition off, and Report returns at once on a disabled
		// target.
		Scene.Run(Scene.Step);
		tower.Report(Status.DETECTED);
		Console.WriteLine($"tower recognition {tower.enabled}, tower shown {scene.m_models[1].GetComponent<Renderer>().enabled}");
		Console.WriteLine($"camera at {scene.m_camera.transform.position} looking {scene.m_camera.transform.forward}: model at {model.position}, scale {model.localScale}");

		// GSensorContoller turns by rotationRate times Rad2Deg times deltaTime each frame, so 1
		// rad/s over 25 frames of 0.02 s adds about 28.65 degrees about the model's own y axis.
		Input.gyro.rotationRate = new Vector3(0, 1, 0);
		Scene.Run(0.5f);
		// Set back to zero so that later frames do not keep turning the model.
		Input.gyro.rotationRate = Vector3.zero;
		Console.WriteLine($"phone turned 1 rad/s for 0.5 s: facing {model.eulerAngles}");

		// Eleven frames with the finger down (Began, then ten Moved frames 10 px apart, from y 300
		// to 400), then one frame with no touch.
		Scene.Gesture(10, (500, 300, 0, 10));
		Console.WriteLine($"one finger up for 0.2 s: facing {model.eulerAngles}");
		// The fingers start 200 px apart and each moves 10 px outward per frame, so they end 400
		// px apart.
		Scene.Gesture(10, (400, 300, -10, 0), (600, 300, 10, 0));
		Console.WriteLine($"fingers apart for 0.2 s: scale {control.m_followScale}");
		// Both fingers move by the same (8, 8) each frame, so their distance stays 400 px and only
		// their shared movement changes.
		Scene.Gesture(10, (300, 300, 8, 8), (700, 300, 8, 8));
		Console.WriteLine($"two fingers up-right for 0.2 s: offset {control.m_newPosToCamera}");
		// One finger moves down and the other up by 4 px a frame while they stay 400 px apart
		// horizontally.
		Scene.Gesture(5, (380, 380, 0, -4), (780, 380, 0, 4));
		Console.WriteLine($"two fingers twisted: facing {model.eulerAngles}, position {model.position}");

		string before = scene.m_material.mainTexture.name;
		// With zero movement the phase is Stationary after Began. Six touching frames make 0.12 s,
		// short enough that QuickTapShowsTheNextTexture expects the next texture.
		Scene.Gesture(5, (500, 300, 0, 0));
		Console.WriteLine($"tap: texture {before} -> {scene.m_material.mainTexture.name}");

		// Editor mode and the Q, W and E keys follow the path that EditorKeysShrinkTurnAndPan
		// checks, for 25 frames here; both are cleared afterwards so later steps see no keys.
		Application.isEditor = true;
		Input.keys.UnionWith(new[] { KeyCode.Q, KeyCode.W, KeyCode.E });
		Scene.Run(0.5f);
		Input.keys.Clear();
		Application.isEditor = false;
		Console.WriteLine($"Q, W and E for 0.5 s in the editor: scale {control.m_followScale}, offset {control.m_newPosToCamera}, facing {model.eulerAngles}");
		control.resetPos();
		Console.WriteLine($"resetPos: offset {control.m_newPosToCamera}, scale {control.m_followScale}, facing {model.eulerAngles}");

		// SetActive notifies each behaviour on the panel whose active-and-enabled state changes,
		// so the panel's scripts get their Awake and OnEnable here rather than at load.
		scene.m_panel.gameObject.SetActive(true);
		Scene.Run(0.1f);
		// The scene never sets m_twPos.from, so the value printed is whatever the panel's own
		// scripts gave it.
		Console.WriteLine($"panel opening from {scene.m_panel.m_twPos.from}: at {scene.m_panel.transform.localPosition}, menu at {scene.m_menu.transform.localPosition}");
		Scene.Run(0.5f);
		Console.WriteLine($"panel open at {scene.m_panel.transform.localPosition}, menu at {scene.m_menu.transform.localPosition}");
		// A 100 px leftward drag over five frames, followed by 0.5 s for the page tweens to
		// finish.
		Scene.Gesture(5, (600, 300, -20, 0));
		Scene.Run(0.5f);
		Console.WriteLine("swipe left: pages at " + Pages(scene));
		Scene.Gesture(5, (400, 300, 20, 0));
		// Two rightward swipes from the page reached by the left swipe;
		// ShortOrVerticalSwipesDoNothingAndPagesWrap checks that stepping past the first page
		// wraps.
		Scene.Gesture(5, (400, 300, 20, 0));
		Scene.Run(0.5f);
		Console.WriteLine("two swipes right: pages at " + Pages(scene));
		// Invoke runs every listener added to the button, as a tap would.
		scene.m_back.onClick.Invoke();
		Scene.Run(0.4f);
		Console.WriteLine($"back, 0.4 s on: panel active {scene.m_panel.gameObject.activeSelf} at {scene.m_panel.transform.localPosition}");
		// PanelSlidesInAndOut expects the panel still active after 0.4 s and inactive by 0.6 s.
		Scene.Run(0.2f);
		Console.WriteLine($"0.6 s on: panel active {scene.m_panel.gameObject.activeSelf}");

		// In ARMode the recording test expects the main UI to stay shown.
		scene.m_record.onClick.Invoke();
		Scene.Run(Scene.Step);
		Console.WriteLine($"record in {GameManager.Inst.m_pMode}: UI shown {scene.m_mainUpUI.activeSelf}");
		GameManager.Inst.m_pMode = GameManager.PhoneMode.VedioMode;
		scene.m_record.onClick.Invoke();
		// RecordingHidesTheUiForTheCountdownInVedioModeOnly expects the timer to read 00:00:07 at
		// this point and the main UI to be hidden.
		Scene.Run(2.5f);
		Console.WriteLine($"record in VedioMode, 2.5 s on: timer {scene.m_timer.text}, UI shown {scene.m_mainUpUI.activeSelf}, stop button {scene.m_stop.gameObject.activeSelf}");
		scene.m_stop.onClick.Invoke();
		Scene.Run(Scene.Step);
		Console.WriteLine($"stop: timer {scene.m_timer.text}, UI shown {scene.m_mainUpUI.activeSelf}");
		scene.m_record.onClick.Invoke();
		// 505 frames, past the ten-second mark, after which the test expects the UI and the record
		// button back.
		Scene.Run(10.1f);
		Console.WriteLine($"record for 10 s: timer {scene.m_timer.text}, UI shown {scene.m_mainUpUI.activeSelf}");

		// LostAfterTrackedHoldsTheModel expects a new detection of the held dragon to turn its
		// control off.
		dragon.Report(Status.DETECTED);
		Console.WriteLine($"dragon seen again, control off: local {model.localPosition}, {model.localRotation.eulerAngles}, scale {model.localScale}, gyroscope {control.GetComponent<GSensorContoller>().enabled}");
		dragon.Report(Status.TRACKED);
		dragon.Report(Status.NOT_FOUND);
		// Escape is expected to call Application.Quit, which here only sets hasQuit.
		Input.keys.Add(KeyCode.Escape);
		Scene.Run(Scene.Step);
		Console.WriteLine($"Escape: quit {Application.hasQuit}");
	}

	private static string Shown(GameObject model)
	{
		// GetComponentInParent checks the model itself and then each parent, reaching the target
		// object that carries StateTrackerControl.
		StateTrackerControl tracker = model.GetComponentInParent<StateTrackerControl>();
		return $"renderer {model.GetComponent<Renderer>().enabled}, collider {model.GetComponent<Collider>().enabled}, lights {tracker.m_lights.activeSelf}, "
			+ $"music {tracker.m_BgMusic.isPlaying}, animator {model.GetComponent<Animator>().enabled} isPlay {model.GetComponent<Animator>().GetBool("isPlay")}, particles {model.GetComponentInChildren<ParticleSystem>().isPlaying}";
	}

	private static string Pages(Scene scene)
	{
		// The x of each page's local position, in page order.
		return string.Join(", ", Array.ConvertAll(scene.m_pages, p => p.transform.localPosition.x));
	}
}
