/*
 * Declares enums for tween triggers, play direction, and what happens to an object's enabled state
 * before and after it plays; the signed values of Direction and DisableCondition pair reverse with
 * -1 and forward with 1.
 */
using UnityEngine;

/// <summary>
/// +声明枚举类型EventDelegate的一些设置，这个暂时不往UGUI上写，捕获事件时我们不需要完成它上面的设定
/// </summary>

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1
	}
}
