/*
 * Shows or hides a model when the Vuforia target it belongs to is found or lost, and can hand the
 * model to ModelControl so it keeps following the camera after tracking drops. While GameManager
 * reports a model held by another target, this target's ImageTargetBehaviour is switched off each
 * fixed step, so only the holding target keeps tracking. Start registers the handler. Visibility
 * changes go through SetTargetVisable, which also sets lights, music, animation and sound through
 * SetEffectsActive.
 */
using UnityEngine;
using Vuforia;

public class StateTrackerControl : MonoBehaviour, ITrackableEventHandler
{
	public bool m_isKeepStaying = true;
	public GameObject m_ShowingTarget;
	public bool m_isTargetFollow = false;
	public Vector3 m_styRot;
	public bool m_isPlayingMovie = false;
	public GameObject m_lights;

	public AudioSource m_BgMusic;
	
	private TrackableBehaviour mTrackableBehaviour;
	private AudioSource m_movieAudio;
	private ImageTargetBehaviour m_imageTarget;
	
	void Start()
	{
		m_imageTarget = GetComponent<ImageTargetBehaviour>();
		
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour)
		{
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
		
		if (m_lights != null)
		{
			m_lights.SetActive(false);
		}
	}
	
	void FixedUpdate()
	{
		if (GameManager.m_isModelExist && GameManager.m_target != gameObject)
		{
			if (m_imageTarget != null)
			{
				m_imageTarget.enabled = false;
			}
		}
		else
		{
			if (m_imageTarget != null)
			{
				m_imageTarget.enabled = true;
			}
		}
	}
	
	public void OnTrackableStateChanged(
		TrackableBehaviour.Status previousStatus,
		TrackableBehaviour.Status newStatus)
	{
		//只有当前追踪到的图片的trackerName名与当前脚本挂载的Target名相同时，该脚本才起作用
		if (mTrackableBehaviour.TrackableName != gameObject.name)
		{
			return;
		}
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			// Another target already holds the model, so this detection is ignored.
			if (GameManager.m_target != null && mTrackableBehaviour.TrackableName != GameManager.m_target.name)
			{
				return;
			}
		
			SetTargetVisable(true);
			if (m_isKeepStaying)
			{
				// The model takes the target's rotation, then turns by m_styRot as Euler degrees.
				m_ShowingTarget.transform.rotation = transform.rotation;
				m_ShowingTarget.transform.Rotate(m_styRot);
			}
			
			ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
			if (ps != null)
			{
				// Switching the GameObject off and on before Play restarts the particles from
				// scratch.
				ps.gameObject.SetActive(false);
				ps.gameObject.SetActive(true);
				ps.Play();
			}
			//设置此Model不能再控制（需要再次识别到Model才能对Model进行控制）
			if (m_ShowingTarget.GetComponent<ModelControl>())
			{
				// Disabling ModelControl runs its OnDisable, so the model returns to its stored
				// local pose while the target is tracked again.
				m_ShowingTarget.GetComponent<ModelControl>().enabled = false;
			}
			Debug.Log("识别到图片");
		
			Debug.Log(m_ShowingTarget.transform.localRotation);
		}
		else if (m_isTargetFollow && (previousStatus == TrackableBehaviour.Status.TRACKED))
		{
			// Losing a TRACKED target with follow on locks it as GameManager.m_target before
			// ModelControl is enabled; the order matters because ModelControl.OnEnable compares
			// m_target's name with its parent's.
			GameManager.m_isModelExist = true;
			GameManager.m_target = gameObject;
			SetTargetVisable(true);
			if (m_ShowingTarget.GetComponent<ModelControl>())
			{
				m_ShowingTarget.GetComponent<ModelControl>().enabled = true;
			}
			Debug.Log("模型跟随");
		}else
		{
			// All other status changes hide the target.
			SetTargetVisable(false);
		}
	}

	public void SetTargetVisable(bool isVisable)
	{
		GameManager.m_isIdentifyModel = isVisable;
		// Passing true includes inactive children, so renderers and colliders are set even on
		// disabled objects.
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		
		foreach (Renderer component in renderers)
		{
			component.enabled = isVisable;
		}
		
		foreach (Collider component in colliders)
		{
			component.enabled = isVisable;
		}

		SetEffectsActive(isVisable);
	}

	/// <summary>
	/// Toggles lights, animation and audio of the shown model.
	/// </summary>
	/// <param name="isVisable">If set to <c>true</c> the target is visible.</param>
	private void SetEffectsActive(bool isVisable)
	{
		if (m_lights != null)
		{
			m_lights.SetActive(isVisable);
		}

		if (isVisable)
		{
			if (m_BgMusic != null)
			{
				m_BgMusic.Play();
			}

			Animator animator = m_ShowingTarget.GetComponentInChildren<Animator>();
			if (animator != null)
			{
				animator.enabled = true;
				// The Animator needs bool parameters named isPlay and isInteract.
				animator.SetBool("isPlay", true);
				animator.SetBool("isInteract", false);
			}
		}
		else
		{
			if (m_ShowingTarget != null)
			{
				Animator animator = m_ShowingTarget.GetComponentInChildren<Animator>();
				if (animator != null)
				{
					animator.enabled = false;
					animator.SetBool("isPlay", false);
					animator.SetBool("isInteract", false);
				}

				// Stops every AudioSource in the scene, not just this target's.
				AudioSource[] audios = FindObjectsOfType<AudioSource>();
				foreach (AudioSource audio in audios)
				{
					audio.Stop();
				}
			}
		}
	}
}
