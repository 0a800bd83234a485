/*
 * Steps a material's main texture through m_listTexture on a short single-finger tap, and ignores
 * input while the menu panel is open or the model is not under control.
 */
using UnityEngine;

public class SelfMotion : MonoBehaviour
{
	
	public bool m_isCanChangeColor = false;
	public Material m_materialChange;
	public Texture[] m_listTexture;

	float m_timeDelay = 0.0f;
	private bool m_isMouseDown;
	private int textureIndex = 0;

	void Start()
	{
	}

	void Update()
	{
		if (GameManager.m_isMenuPanelOn)
		{
			return;
		}

		if (m_isCanChangeColor)
		{
			if (Input.touchCount == 1)
			{
				m_isMouseDown = true;
			}

			if (m_isMouseDown)
			{
				m_timeDelay += Time.deltaTime;
			}

			// A tap counts when all fingers lift less than 0.5 s after a single touch was first
			// seen; the timer and flag reset on every release.
			if (Input.touchCount < 1)
			{
				if (m_isMouseDown && m_timeDelay < 0.5f && ModelControl.canModelInControl)
				{
					ChangeTexture();
				}
				m_timeDelay = 0.0f;
				m_isMouseDown = false;
			}
		}
	}

	private void ChangeTexture()
	{
		// Pre-increment with wrap means the first tap shows index 1 and the last entry is followed
		// by index 0.
		if (++textureIndex >= m_listTexture.Length)
		{
			textureIndex = 0;
		}

		m_materialChange.mainTexture = m_listTexture[textureIndex];
	}
}
