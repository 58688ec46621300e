using UnityEngine.UI;

/// <summary>
/// Menu screen: the game is paused from the start of its showing until it is hidden or destroyed,
/// and its first button is selected once it is shown.
/// </summary>
public class MenuScreen : UIScreen
{
	public Selectable FirstSelected;

	public override void OnShowStart()
	{
		GameManager.Pause(this);
	}

	public override void OnShowEnd()
	{
		if(FirstSelected != null) { FirstSelected.Select(); }
	}

	void OnDisable()
	{
		GameManager.Unpause(this);
	}
}
