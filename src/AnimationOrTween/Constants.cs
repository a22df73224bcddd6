/*
 * Enumerates the settings that animation and tween components use: play direction, what to do
 * after playing, what to do when enabled, and which input starts them. Direction and
 * DisableCondition share the values -1, 0 and 1, so the sign of a direction matches the disable
 * setting for that direction.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// Used by ActiveAnimations to determine if the animation should be playing in a forward or a reverse direction.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// What to do after the animation has finished.
	/// </summary>

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do after an inactive animation gets enabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	/// <summary>
	/// How to trigger the animation.
	/// </summary>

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
}
