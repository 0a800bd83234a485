using UnityEngine;

/// <summary>
/// The scene's manager: the phone's mode and the state that the scripts share.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum PhoneMode
	{
		ARMode,
		VedioMode
	}

	public static GameManager Inst;

	//菜单是否打开
	public static bool m_isMenuPanelOn;
	//识别图丢失后模型是否停留在屏幕上
	public static bool m_isModelExist;
	//当前是否显示识别到的模型
	public static bool m_isIdentifyModel;
	//模型停留在屏幕上的识别图
	public static GameObject m_target;

	public PhoneMode m_pMode = PhoneMode.ARMode;

	private void Awake()
	{
		Inst = this;
	}
}
