/*
 * Runs a countdown recording mode. The record button hides the surrounding UI and starts a timer
 * of m_RecordTime seconds, and the stop button or the timer reaching zero brings it all back.
 * Recording starts only while GameManager is in VedioMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class VedioPanelControl : MonoBehaviour
{
	public Button m_btnVedio;
	public Button m_btnIsOnVedio;

	public Text m_txtTimer;

	public float m_RecordTime = 10.0f;

	public GameObject m_MainUpUI;

	public GameObject m_muenuUI;
	public GameObject m_hideUI;

	private bool m_isOnRecording;
	private float m_timer;

	private void Start()
	{
		m_btnVedio.onClick.AddListener(ToOnVedio);
		m_btnIsOnVedio.onClick.AddListener(ToVedioMode);
		m_btnIsOnVedio.gameObject.SetActive(false);
	}

	private void ToOnVedio()
	{
		if (GameManager.Inst.m_pMode != GameManager.PhoneMode.VedioMode)
		{
			return;
		}

		m_MainUpUI.SetActive(false);
		m_btnVedio.gameObject.SetActive(false);
		m_btnIsOnVedio.gameObject.SetActive(true);
		m_timer = m_RecordTime;
		m_isOnRecording = true;
		m_muenuUI.SetActive(false);
		m_hideUI.SetActive(false);
	}

	private void ToVedioMode()
	{
		m_hideUI.SetActive(true);
		m_muenuUI.SetActive(true);
		m_MainUpUI.SetActive(true);
		m_btnVedio.gameObject.SetActive(true);
		m_btnIsOnVedio.gameObject.SetActive(false);
		m_isOnRecording = false;
	}

	private void Update()
	{
		if (m_isOnRecording && m_timer > 0)
		{
			m_timer -= Time.deltaTime;
			// Whole seconds with a leading zero below 10, so 9.7 shows as 00:00:09.
			m_txtTimer.text= m_timer>=10? "00:00:"+ (int)m_timer : "00:00:0"+ (int)m_timer;
		}
		else
		{
			// Runs every frame while not recording, so ToVedioMode keeps showing the normal UI
			// again.
			m_txtTimer.text = "00:00:00";
			ToVedioMode();
		}
	}
}
