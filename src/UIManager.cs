/*
 * Shows one UI screen at a time from a map of screen ids to UIScreen objects and keeps a back
 * stack of visited screens. It also tracks whether the mouse or the buttons were used last. Every
 * change of screen or stack is ignored while Transitioning is true, which covers any screen tween
 * in progress and LockTransitions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InControl;
using RotaryHeart.Lib.SerializableDictionary;

public class UIManager : Singleton<UIManager>
{
	[System.Serializable]
	public class ScreenMap : SerializableDictionaryBase<Screen, UIScreen> {}

	public enum Screen
	{
		None,
		StartGame,
		EndGame,
		EnterScore,
		Leaderboard,
		InGameUI,
		MenuMain,
		MenuOptions,
		Reload,
		About,
	}

	public Screen CurrentScreen;
	public ScreenMap Screens = new ScreenMap();

	private Stack<Screen> TransitionStack = new Stack<Screen>();

	public bool IsMouseActive { get; private set; }
	public bool LockTransitions { get; set; }
	public bool Transitioning
	{
		get
		{
			if(!LockTransitions)
			{
				return Screens.Any(item => {
					return item.Value.Transitioning;
				});
			}
			return true;
		}
	}

	public UIActionSet Controls;
	public ButtonImageMap ButtonImages;
	public GameObject LoadScreen;

	void Start()
	{
		Controls = UIActionSet.Create();

		foreach(UIScreen uiScreen in Screens.Values)
		{
			// Every screen is hidden without a tween first, so only CurrentScreen is visible at
			// start.
			uiScreen.Hide(false);
		}
		ShowScreen(CurrentScreen, false);

		LoadScreen.SetActive(false);
	}

	public void ShowScreen(Screen screen, bool useTween = true)
	{
		if(Transitioning)
		{
			return;
		}

		// Asking for the screen already shown skips the hide and calls Show on it again; ids
		// without a mapped screen, such as None, still become CurrentScreen.
		if(Screens.ContainsKey(CurrentScreen) && CurrentScreen != screen)
		{
			Screens[CurrentScreen].Hide(useTween);
		}
		if(Screens.ContainsKey(screen))
		{
			Screens[screen].Show(useTween);
		}
		CurrentScreen = screen;
	}

	public void PushTransition(params Screen[] screens)
	{
		if(Transitioning)
		{
			return;
		}

		foreach(Screen screen in screens)
		{
			// Consecutive duplicates are dropped: pushing (A, A) onto a stack topped by B leaves
			// B, A.
			if(TransitionStack.Count == 0 || TransitionStack.Peek() != screen)
			{
				TransitionStack.Push(screen);
			}
		}

		if(screens.Length > 0)
		{
			ShowScreen(TransitionStack.Peek());
		}
	}

	/// <summary>
	/// The last entry is never popped, so there is always a screen below the popped one to show.
	/// </summary>
	public void PopStack()
	{
		if(Transitioning)
		{
			return;
		}

		if(TransitionStack.Count > 1)
		{
			TransitionStack.Pop();
			ShowScreen(TransitionStack.Peek());
		}
	}

	public void ClearStack()
	{
		if(Transitioning)
		{
			return;
		}
		TransitionStack.Clear();
	}

	public int StackCount()
	{
		return TransitionStack.Count;
	}

	static Vector3 mousePosLastFrame;
	void Update()
	{
		// Menu input is off while a modal dialogue, a transition or the load screen is up.
		Controls.Enabled = !Singleton<ModalDialogue>.Instance.IsShowing && !Transitioning && !LoadScreen.activeSelf;

		if(Controls.ChangePalette.WasPressed)
		{
			ColourPaletteSprite.GeneratePalette();
		}

		// Moving more than 0.1 pixel (squared 0.01) or scrolling marks the mouse active, and
		// pressing any UI action clears it; scroll is checked last, so it wins within a frame.
		if((Input.mousePosition - mousePosLastFrame).sqrMagnitude > 0.01f) { IsMouseActive = true; }
		mousePosLastFrame = Input.mousePosition;

		if(Controls.Actions.Any(item => item.WasPressed))
		{
			IsMouseActive = false;
		}

		if(Controls.Actions.Any(item => item.WasPressed))
		{
			IsMouseActive = false;
		}

		if(Input.mouseScrollDelta.sqrMagnitude > 0.1f) { IsMouseActive = true; }
	}
}
