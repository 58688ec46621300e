using UnityEngine.SceneManagement;

/// <summary>
/// Screen that loads the active scene again once it has been shown, so the next round starts from
/// the title screen.
/// </summary>
public class ReloadScreen : UIScreen
{
	public override void OnShowEnd()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}
}
