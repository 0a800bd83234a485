using UnityEngine;

/// <summary>
/// Holds which camera the phone is using.
/// </summary>
public class KeepCameraFocus : MonoBehaviour
{
	//是否使用前置摄像头
	public static bool m_isFrontCamera;
}
