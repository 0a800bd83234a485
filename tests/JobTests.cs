/*
 * xUnit tests of the viewer's jobs. Each test gets its own Scene and drives it through tracker
 * reports, Gesture, Run, keys, the gyroscope and button clicks, then asserts on positions, scales,
 * textures, page offsets and UI state. Expected values are written as the arithmetic that produces
 * them from Scene.Step and the gesture sizes, so a change to a speed or limit shows up as a
 * mismatch in one term. Hold and the Same overloads are shared. The assembly attribute makes the
 * tests run one at a time because they share statics.
 */
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;
using Status = Vuforia.TrackableBehaviour.Status;

// The scripts share statics, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The viewer's jobs, each run through the start's own scene, then the rules they rest on.
/// </summary>
public class JobTests
{
	/// <summary>
	/// xUnit builds a new JobTests for each test, so each gets a fresh Scene, and with it reset
	/// statics and input.
	/// </summary>
	private readonly Scene m_scene = new Scene();
	private ModelControl Dragon => m_scene.m_models[0];
	private Transform Model => Dragon.transform;
	private Transform Camera => m_scene.m_camera.transform;
	private StateTrackerControl Tracker => m_scene.m_targets[0].GetComponent<StateTrackerControl>();
	private string Texture => m_scene.m_material.mainTexture.name;
	private string Pages => string.Join(",", m_scene.m_pages.Select(p => p.transform.localPosition.x));

	// The dragon is tracked, then lost: its model stays on screen.
	private void Hold()
	{
		m_scene.m_targets[0].Report(Status.TRACKED);
		m_scene.m_targets[0].Report(Status.NOT_FOUND);
	}

	private bool Shown(int model) => m_scene.m_models[model].GetComponent<Renderer>().enabled;

	private static void Frame() => Engine.Frame(Scene.Step);

	/// <summary>
	/// Compares the two-decimal text, so float differences under 0.005 still pass.
	/// </summary>
	private static void Same(Vector3 expected, Vector3 actual) => Assert.Equal(expected.ToString(), actual.ToString());

	/// <summary>
	/// A rotation is fixed by where it sends forward and up. Comparing those axes avoids the two
	/// equal quaternions q and -q failing a direct comparison.
	/// </summary>
	private static void Same(Quaternion expected, Transform actual)
	{
		Same(expected*Vector3.forward, actual.forward);
		Same(expected*Vector3.up, actual.up);
	}

	[Fact]
	public void HeldModelFollowsTheCamera()
	{
		Hold();
		Dragon.m_newPosToCamera = new Vector3(1, 2, 5);
		Dragon.m_followScale = 2;
		Camera.position = new Vector3(0, 0, 1);
		Frame();
		// The camera faces +x with right -z and up +y, so the offset (1, 2, 5) gives (0, 0, -1) +
		// (0, 2, 0) + (5, 0, 0) from the camera at (0, 0, 1), which is (5, 2, 0).
		Same(new Vector3(5, 2, 0), Model.position);
		Same(new Vector3(2, 2, 2), Model.localScale);
	}

	[Fact]
	public void OneFingerDragTurnsByItsSignOnly()
	{
		Hold();
		Quaternion before = Model.rotation;
		Scene.Gesture(1, (500, 300, 50, 1));
		// A single Moved frame of (50, 1) is expected to turn by 160*0.02 = 3.2 degrees about
		// camera right and -0.7*3.2 = -2.24 about camera up, so the drag's size does not matter.
		Same(Quaternion.AngleAxis(-0.7f*160*Scene.Step, Camera.up)*Quaternion.AngleAxis(160*Scene.Step, Camera.right)*before, Model);
	}

	[Fact]
	public void PinchScales()
	{
		Hold();
		Scene.Gesture(5, (400, 300, -10, 0), (600, 300, 10, 0));
		// Five frames moving apart are expected to add 0.7*0.02 each, giving 1.07.
		Assert.Equal(1 + 5*0.7f*Scene.Step, Dragon.m_followScale, 4);
		// Two fingers put down elsewhere and moved together: no pinch against the last gesture.
		float scale = Dragon.m_followScale;
		// The fingers touch down 400 px apart and move together, so the distance never changes and
		// the scale is expected to stay put.
		Scene.Gesture(1, (100, 100, 1, 0), (100, 500, 1, 0));
		Assert.Equal(scale, Dragon.m_followScale);
	}

	[Fact]
	public void PinchNeedsMoreThanTheLimitAndStaysWithinRange()
	{
		Hold();
		Scene.Gesture(1, (400, 300, 1, 0), (600, 300, 1, 0));
		float scale = Dragon.m_followScale;
		// Each gesture starts where the last one lifted. Moving apart by 8 px in one frame is
		// expected to leave the scale alone. The next 10 px pushes 9.999 to the cap of 10, and the
		// 10 px pinch after that stops 0.011 at 0.01.
		Scene.Gesture(1, (401, 300, -4, 0), (601, 300, 4, 0));
		Assert.Equal(scale, Dragon.m_followScale);
		Dragon.m_followScale = 9.999f;
		Scene.Gesture(1, (397, 300, -5, 0), (605, 300, 5, 0));
		Assert.Equal(10, Dragon.m_followScale);
		Dragon.m_followScale = 0.011f;
		Scene.Gesture(1, (392, 300, 5, 0), (610, 300, -5, 0));
		Assert.Equal(0.01f, Dragon.m_followScale);
	}

	[Fact]
	public void TwoFingersPanAndTwist()
	{
		Hold();
		Scene.Gesture(2, (399, 300, 16, -16), (601, 300, 16, -16));
		// 4*0.8*5/20*7*0.02 = 0.112 per frame. Two moving frames give x 0.224, and y comes out as
		// -0.224*480/1024, about -0.105.
		float pan = 4*0.8f*5/20*7*Scene.Step;
		Assert.Equal(2*pan, Dragon.m_newPosToCamera.x, 4);
		Assert.Equal(-2*pan*480/1024, Dragon.m_newPosToCamera.y, 4);
		Quaternion before = Model.rotation;
		// Starts where the pan lifted (431, 268). The fingers, 202 px apart, move 10 px in
		// opposite vertical directions.
		Scene.Gesture(1, (431, 268, 0, -10), (633, 268, 0, 10));
		// asin(20/203.0) is about 0.0987, so the expected turn about camera forward is about 9.87
		// degrees.
		float twist = Mathf.Asin(20/Mathf.Sqrt(202*202 + 20*20))*50*Scene.Step*100;
		Same(Quaternion.AngleAxis(twist, Camera.forward)*before, Model);
	}

	[Fact]
	public void FrontCameraMirrorsAndInverts()
	{
		// Set before Hold, so the model is held with the front camera in use from the start.
		KeepCameraFocus.m_isFrontCamera = true;
		Quaternion camera = Camera.rotation;
		Hold();
		Same(camera*Quaternion.AngleAxis(-180, Camera.right), Model);
		Frame();
		// The z scale of -1 is the mirror expected with the front camera.
		Same(new Vector3(1, 1, -1), Model.localScale);
		Quaternion before = Model.rotation;
		Scene.Gesture(1, (500, 300, 0, 50));
		Same(Quaternion.AngleAxis(-0.7f*160*Scene.Step, Camera.right)*before, Model);
		Scene.Gesture(1, (399, 300, 0, 16), (601, 300, 0, 16));
		// The same upward drag that gives a negative y with the back camera, inverted: one frame
		// gives -0.112*480/1024, about -0.0525.
		Assert.Equal(-4*0.8f*5/20*7*Scene.Step*480/1024, Dragon.m_newPosToCamera.y, 4);
	}

	[Fact]
	public void EditorKeysShrinkTurnAndPan()
	{
		Application.isEditor = true;
		Hold();
		Quaternion facing = Model.rotation;
		Input.keys.UnionWith(new[] { KeyCode.Q, KeyCode.W, KeyCode.E });
		// Five frames with Q, W and E held are expected to take the scale to 0.9 and x to
		// 5*0.1*5/20*7*0.02 = 0.0175.
		Scene.Run(0.1f);
		Assert.Equal(0.9f, Dragon.m_followScale, 4);
		Assert.Equal(5*0.1f*5/20*7*Scene.Step, Dragon.m_newPosToCamera.x, 4);
		Same(facing, Model);
		Dragon.isEditor = false;
		Frame();
		// With the model's own isEditor off, the same keys for one frame are expected to turn it
		// -0.2 degrees about world up.
		Same(Quaternion.AngleAxis(-0.1f*Scene.Step*100, Vector3.up)*facing, Model);
	}

	[Fact]
	public void EscapeQuits()
	{
		Hold();
		Input.keys.Add(KeyCode.Escape);
		Frame();
		// Application.Quit here only sets hasQuit, so the frame runs on and the flag can be read.
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void EnablingFacesTheCameraAndDisablingPutsTheModelBack()
	{
		Quaternion camera = Camera.rotation;
		m_scene.m_targets[0].Report(Status.TRACKED);
		// The facing recorded after TRACKED is the one that disabling the control is expected to
		// restore.
		Quaternion detected = Model.rotation;
		m_scene.m_targets[0].Report(Status.NOT_FOUND);
		Same(new Vector3(0, 0, 5), Dragon.m_newPosToCamera);
		// Held, the model is expected to sit at offset (0, 0, 5) and face the camera turned 180
		// degrees about its up.
		Same(camera*Quaternion.AngleAxis(180, Camera.up), Model);
		GSensorContoller sensor = Dragon.GetComponent<GSensorContoller>();
		Assert.True(sensor.enabled);
		Frame();
		Dragon.m_newPosToCamera.x = 2;
		Dragon.m_followScale = 3;
		Dragon.resetPos();
		Same(new Vector3(0, 0, 5), Dragon.m_newPosToCamera);
		Assert.Equal(1, Dragon.m_followScale);
		AudioSource voice = Dragon.GetComponentInChildren<AudioSource>();
		voice.Play();
		Dragon.m_followScale = 3;
		Frame();
		// Disabling is expected to put back local position zero, the tracked facing and unit
		// scale, and to stop both the gyroscope and the voice.
		Dragon.enabled = false;
		Same(Vector3.zero, Model.localPosition);
		Same(detected, Model);
		Same(Vector3.one, Model.localScale);
		Assert.False(sensor.enabled);
		Assert.False(voice.isPlaying);
	}

	[Fact]
	public void GyroscopeTurnsOnlyTheHeldTargetsModel()
	{
		Hold();
		Quaternion before = Model.rotation;
		Input.gyro.rotationRate = new Vector3(0, 1, 0);
		Frame();
		// Rotate multiplies the local rotation on the right, so one frame at 1 rad/s adds
		// Rad2Deg*0.02, about 1.15 degrees, about the model's own y.
		Same(before*Quaternion.Euler(new Vector3(0, Mathf.Rad2Deg*Scene.Step, 0)), Model);
		m_scene.m_models[1].enabled = true;
		// Only the held target's model is expected to enable its gyroscope.
		Assert.False(m_scene.m_models[1].GetComponent<GSensorContoller>().enabled);
	}

	[Fact]
	public void QuickTapShowsTheNextTexture()
	{
		// Six frames, 0.12 s, counts as a quick tap: Red becomes Green.
		Scene.Gesture(5, (500, 300, 0, 0));
		Assert.Equal("Green", Texture);
	}

	[Fact]
	public void LongTouchOpenMenuOrNoControlChangeNothingAndTexturesWrap()
	{
		// Thirty-one frames (0.62 s) is a long touch, expected to change nothing.
		Scene.Gesture(30, (500, 300, 0, 0));
		GameManager.m_isMenuPanelOn = true;
		Scene.Gesture(5, (500, 300, 0, 0));
		GameManager.m_isMenuPanelOn = false;
		ModelControl.canModelInControl = false;
		Scene.Gesture(5, (500, 300, 0, 0));
		Assert.Equal("Red", Texture);
		ModelControl.canModelInControl = true;
		for (int i = 0; i < 3; i++)
		{
			// Three taps from Red go Green, Blue, Red, so the list wraps.
			Scene.Gesture(5, (500, 300, 0, 0));
		}
		Assert.Equal("Red", Texture);
	}

	[Fact]
	public void DetectionShowsTheModel()
	{
		GameObject hidden = Scene.Child(Dragon.gameObject, "Hidden");
		Renderer inactive = hidden.AddComponent<Renderer>();
		inactive.enabled = false;
		// A disabled renderer on an inactive child. Detection is still expected to enable it, so
		// the search must include inactive objects.
		hidden.SetActive(false);
		// Rolling the target 30 degrees makes the expected facing the target's rotation times
		// m_styRot.
		m_scene.m_targets[0].transform.eulerAngles = new Vector3(0, 0, 30);
		m_scene.m_targets[0].Report(Status.DETECTED);
		Assert.True(Shown(0) && inactive.enabled && Dragon.GetComponent<Collider>().enabled);
		Assert.True(Tracker.m_lights.activeSelf && Tracker.m_BgMusic.isPlaying);
		Assert.True(Dragon.GetComponent<Animator>().GetBool("isPlay") && Dragon.GetComponentInChildren<ParticleSystem>().isPlaying);
		Same(m_scene.m_targets[0].transform.rotation*Quaternion.Euler(Tracker.m_styRot), Model);
	}

	[Fact]
	public void OtherNamesAndOtherTargetsWhileOneIsHeldAreIgnored()
	{
		// A target whose name is neither Dragon nor Tower is expected to be ignored.
		m_scene.m_targets[1].TrackableName = "Castle";
		m_scene.m_targets[1].Report(Status.DETECTED);
		Assert.False(Shown(1));
		m_scene.m_targets[1].TrackableName = "Tower";
		Hold();
		m_scene.m_targets[1].Report(Status.DETECTED);
		// While the dragon is held, a detection of the tower is expected to show nothing.
		Assert.False(Shown(1));
	}

	[Fact]
	public void LostAfterTrackedHoldsTheModel()
	{
		Hold();
		Assert.True(GameManager.m_isModelExist && Dragon.enabled && Shown(0));
		Assert.Same(m_scene.m_targets[0].gameObject, GameManager.m_target);
		m_scene.m_targets[0].Report(Status.DETECTED);
		Assert.False(Dragon.enabled);
	}

	[Fact]
	public void LostOtherwiseHidesTheModel()
	{
		m_scene.m_targets[0].Report(Status.DETECTED);
		m_scene.m_targets[0].Report(Status.NOT_FOUND);
		Assert.False(Shown(0) || Dragon.GetComponent<Collider>().enabled || Tracker.m_lights.activeSelf);
		Assert.False(Dragon.GetComponent<Animator>().enabled || Tracker.m_BgMusic.isPlaying);
		Tracker.m_isTargetFollow = false;
		Hold();
		Assert.False(Shown(0) || GameManager.m_isModelExist);
	}

	[Fact]
	public void HeldModelTurnsOtherRecognitionOff()
	{
		Hold();
		Frame();
		Assert.False(m_scene.m_targets[1].enabled);
		Assert.True(m_scene.m_targets[0].enabled);
		m_scene.m_targets[1].Report(Status.DETECTED);
		Assert.False(Shown(1));
	}

	[Fact]
	public void PanelSlidesInAndOut()
	{
		GameObject panel = m_scene.m_panel.gameObject;
		panel.SetActive(true);
		Scene.Run(0.1f);
		// After five frames the factor is 0.2, so x is 0.8*from.x + 0.2*to.x, expected to be
		// -820.8.
		Assert.Equal(-1026*0.8f, panel.transform.localPosition.x, 2);
		Assert.Equal(60, m_scene.m_menu.transform.localPosition.x, 2);
		Scene.Run(0.5f);
		// 0.6 s passes the 0.5 s duration, and the factor is clamped at 1, landing exactly on to.
		Assert.Equal(0, panel.transform.localPosition.x);
		m_scene.m_back.onClick.Invoke();
		Scene.Run(0.4f);
		Assert.True(panel.activeSelf);
		Scene.Run(0.2f);
		Assert.False(panel.activeSelf);
		Assert.Equal(0, m_scene.m_menu.transform.localPosition.x);
	}

	[Fact]
	public void LeftSwipeShowsTheNextPage()
	{
		m_scene.m_panel.gameObject.SetActive(true);
		Scene.Gesture(3, (600, 300, -20, 0));
		Scene.Run(0.5f);
		// Each number is a page's local x, in page order.
		Assert.Equal("-1026,0,0", Pages);
	}

	[Fact]
	public void ShortOrVerticalSwipesDoNothingAndPagesWrap()
	{
		m_scene.m_panel.gameObject.SetActive(true);
		Scene.Gesture(3, (600, 300, -15, 0));
		// The first swipe covers only 45 px, and the second moves 60 px left but 75 px down;
		// neither is expected to turn the page.
		Scene.Gesture(3, (600, 300, -20, -25));
		Scene.Run(0.5f);
		Assert.Equal("0,0,0", Pages);
		Scene.Gesture(3, (400, 300, 20, 0));
		Scene.Run(0.5f);
		Assert.Equal("1026,0,0", Pages);
		Scene.Gesture(3, (600, 300, -20, 0));
		Scene.Run(0.5f);
		// Swiping back left from the first page wraps to the last page.
		Assert.Equal("0,0,-1026", Pages);
	}

	[Fact]
	public void RecordingHidesTheUiForTheCountdownInVedioModeOnly()
	{
		m_scene.m_record.onClick.Invoke();
		Frame();
		Assert.True(m_scene.m_mainUpUI.activeSelf);
		GameManager.Inst.m_pMode = GameManager.PhoneMode.VedioMode;
		m_scene.m_record.onClick.Invoke();
		Scene.Run(2.5f);
		Assert.Equal("00:00:07", m_scene.m_timer.text);
		// In VedioMode the main UI and the record button are expected to hide during the
		// countdown.
		Assert.False(m_scene.m_mainUpUI.activeSelf || m_scene.m_record.gameObject.activeSelf);
		m_scene.m_stop.onClick.Invoke();
		Frame();
		Assert.Equal("00:00:00", m_scene.m_timer.text);
		Assert.True(m_scene.m_mainUpUI.activeSelf);
		m_scene.m_record.onClick.Invoke();
		Scene.Run(10.1f);
		// Past ten seconds both are expected to be shown again.
		Assert.True(m_scene.m_mainUpUI.activeSelf && m_scene.m_record.gameObject.activeSelf);
	}
}
