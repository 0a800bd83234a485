using AnimationOrTween;
using UnityEngine;

/// <summary>
/// Moves localPosition between from and to over duration seconds, forward or in reverse.
/// </summary>
public class TweenPosition : MonoBehaviour
{
	public Vector3 from;
	public Vector3 to;
	public float duration = 0.5f;

	// 0 at from, 1 at to.
	private float m_factor;
	private Direction m_direction = Direction.Forward;

	public void PlayForward()
	{
		m_direction = Direction.Forward;
		enabled = true;
	}

	public void PlayReverse()
	{
		m_direction = Direction.Reverse;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		m_factor = m_direction == Direction.Reverse ? 1f : 0f;
		transform.localPosition = from + (to - from)*m_factor;
	}

	private void Update()
	{
		m_factor = Mathf.Clamp01(m_factor + (int)m_direction*Time.deltaTime/duration);
		transform.localPosition = from + (to - from)*m_factor;
		// Stops at the end it plays towards.
		if (m_factor == (m_direction == Direction.Forward ? 1f : 0f))
		{
			enabled = false;
		}
	}
}
