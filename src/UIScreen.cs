/*
 * A UI screen that slides up into place when shown and on up off-screen when hidden by moving
 * TweenTarget. It has virtual hooks at the start and end of each and a Transitioning flag that
 * stays set for the length of a tween.
 */
using UnityEngine;
using DG.Tweening;

public class UIScreen : MonoBehaviour
{
	public Transform TweenTarget;
	public bool Transitioning { get; private set; }

	void OnEnable()
	{
		if(TweenTarget == null) { TweenTarget = transform; }
	}

	// SHOWING
	public void Show(bool playTween)
	{
		Show(null, playTween);
	}
	public void Show(TweenCallback onShowComplete = null, bool playTween = true)
	{
		// The screen is activated before the tween so it is visible while it slides in; Hide
		// deactivates it only after its tween ends.
		gameObject.SetActive(true);
		OnShowStart();

		if(playTween)
		{
			Transitioning = true;
			ShowTween().OnComplete(() => {
				OnShowEnd();
				if(onShowComplete != null) { onShowComplete(); }
				Transitioning = false;
			});
		}
		else
		{
			TweenTarget.localPosition = Vector3.zero;
			OnShowEnd();
			if(onShowComplete != null) { onShowComplete(); }
		}
	}
	public virtual void OnShowStart()
	{
	}
	public virtual void OnShowEnd()
	{
	}
	public virtual Tween ShowTween()
	{
		// Starts two screen heights below: at 1080 pixels high it rises from -2160 to 0 over 0.7
		// s.
		TweenTarget.localPosition = new Vector3(0f, -Screen.height * 2f, 0f);
		return TweenTarget.DOLocalMoveY(0f, 0.7f);
	}

	// HIDING
	public void Hide(bool playTween)
	{
		Hide(null, playTween);
	}
	public void Hide(TweenCallback onHideComplete = null, bool playTween = true)
	{
		OnHideStart();

		if(playTween)
		{
			Transitioning = true;
			HideTween().OnComplete(() => {
				OnHideEnd();
				if(onHideComplete != null) { onHideComplete(); }
				gameObject.SetActive(false);
				Transitioning = false;
			});
		}
		else
		{
			OnHideEnd();
			if(onHideComplete != null) { onHideComplete(); }
			gameObject.SetActive(false);
		}
	}
	public virtual void OnHideStart()
	{
	}
	public virtual void OnHideEnd()
	{
	}
	public virtual Tween HideTween()
	{
		TweenTarget.localPosition = Vector3.zero;
		return TweenTarget.DOLocalMoveY(Screen.height * 2f, 0.7f);
	}

	// TRANSITIONS
	public Tween NoTween()
	{
		TweenTarget.localPosition = Vector3.zero;
		// A zero-length tween that does nothing, for overrides that should complete at once.
		return DOTween.To(()=> 0, (v) => {}, 0, 0.0f);
	}
}
