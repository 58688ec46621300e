/*
 * Adds keyboard and controller behaviour to a UI Selectable. It shows a prompt image for the bound
 * control, moves the selection along the Selectable's navigation links and presses buttons on
 * Confirm or Cancel. It also forces the animator into the selected state. The cooldown between
 * moves is static, so all buttons share it. Pointer hover selects the button, and a pointer press
 * plays the click sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using InControl;

public class FancyButton : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler
{
    private const float InputCooldown = 0.1f;

    /// <summary>
    /// Shared by every instance. After one button moves the selection, the newly selected button
    /// cannot move it again within the cooldown, even though it also sees the same WasPressed.
    /// </summary>
    private static float LastInput;
    private Selectable theSelectable;
    private Animator theAnimator;
    private Button theButton;
    public Image ControlImage;
    public bool IsCancel;
    public bool IsMenu;

    // Start is called before the first frame update
    void Start()
    {
        // theButton is null when the Selectable is not a Button, which disables Confirm and Cancel
        // presses.
        theSelectable = GetComponent<Selectable>();
        theAnimator = GetComponent<Animator>();
        theButton = theSelectable as Button;
    }

    private bool wasSelectedLastFrame;

    // Update is called once per frame
    void Update()
    {
        // True only when the last device was neither a controller nor a remote and the mouse is
        // not active.
        bool WasKeyboard = Singleton<UIManager>.Instance.Controls.LastDeviceClass != InputDeviceClass.Controller && Singleton<UIManager>.Instance.Controls.LastDeviceClass != InputDeviceClass.Remote && !Singleton<UIManager>.Instance.IsMouseActive;
        bool IsSelected = EventSystem.current.currentSelectedGameObject == gameObject;

        if (ControlImage != null)
        {
            if (WasKeyboard)
            {
                // The prompt shows on the selected button and always shows on Cancel and Menu
                // buttons.
                ControlImage.gameObject.SetActive(
                    IsSelected || IsCancel || IsMenu);

                // An unselected Cancel or Menu button shows its own binding, and a selected button
                // shows the Confirm binding. The first image of each list is used.
                if (IsCancel && !IsSelected)
                {
                    ControlImage.sprite = Singleton<UIManager>.Instance.ButtonImages.GetButtonImages(
                        Singleton<UIManager>.Instance.Controls.Cancel)[0];
                }
                else if (IsMenu && !IsSelected)
                {
                    ControlImage.sprite = Singleton<UIManager>.Instance.ButtonImages.GetButtonImages(
                        Singleton<UIManager>.Instance.Controls.Menu)[0];
                }
                else
                {
                    ControlImage.sprite = Singleton<UIManager>.Instance.ButtonImages.GetButtonImages(
                        Singleton<UIManager>.Instance.Controls.Confirm)[0];
                }
            }
            else
            {
                ControlImage.gameObject.SetActive(false);
            }
        }

        if (IsSelected && Time.time > LastInput + InputCooldown)
        {
            if (Singleton<UIManager>.Instance.Controls.Left.WasPressed)
            {
                if (theSelectable.navigation.selectOnLeft != null)
                {
                    LastInput = Time.time;
                    EventSystem.current.SetSelectedGameObject(
                        theSelectable.navigation.selectOnLeft.gameObject);
                }
            }

            if (Singleton<UIManager>.Instance.Controls.Right.WasPressed)
            {
                if (theSelectable.navigation.selectOnRight != null)
                {
                    LastInput = Time.time;
                    EventSystem.current.SetSelectedGameObject(
                        theSelectable.navigation.selectOnRight.gameObject);
                }
            }

            if (Singleton<UIManager>.Instance.Controls.Up.WasPressed)
            {
                if (theSelectable.navigation.selectOnUp != null)
                {
                    LastInput = Time.time;
                    EventSystem.current.SetSelectedGameObject(
                        theSelectable.navigation.selectOnUp.gameObject);
                }
            }

            if (Singleton<UIManager>.Instance.Controls.Down.WasPressed)
            {
                if (theSelectable.navigation.selectOnDown != null)
                {
                    LastInput = Time.time;
                    EventSystem.current.SetSelectedGameObject(
                        theSelectable.navigation.selectOnDown.gameObject);
                }
            }

            if (theButton != null && Singleton<UIManager>.Instance.Controls.Confirm.WasPressed)
            {
                // A button that became selected only this frame is not pressed, so one Confirm
                // press cannot also trigger the button it just selected.
                if (wasSelectedLastFrame)
                {
                    Press();
                }
            }
        }
        // Cancel ignores the cooldown and selection. It presses only an IsCancel button that is
        // not the current selection.
        if (Singleton<UIManager>.Instance.Controls.Cancel.WasPressed)
        {
            if (theButton != null && !IsSelected)
            {
                if (IsCancel)
                {
                    Press();
                }
            }
        }

        if (theAnimator != null & IsSelected)
        {
            // Animation trigger names are used as state names here. A selected button still in its
            // normal state is switched to its selected state.
            if (theAnimator.GetCurrentAnimatorStateInfo(0).IsName(theSelectable.animationTriggers.normalTrigger))
            {
                theAnimator.Play(theSelectable.animationTriggers.selectedTrigger);
            }
        }

        wasSelectedLastFrame = IsSelected;
    }

    public void Press()
    {
        // Expects theButton to be set, and the callers in Update check this first.
        theButton.onClick.Invoke();

        if (theAnimator != null)
            theAnimator.Play(theSelectable.animationTriggers.pressedTrigger);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering moves the selection here, so keyboard or controller input continues from the
        // hovered button.
        if (gameObject.activeInHierarchy && theSelectable.interactable)
        {
            EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The click sound plays on any pointer press, whether or not the button is interactable.
        Singleton<AudioPlayer>.Instance.PlayButtonClick();
    }
}
