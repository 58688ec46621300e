/*
 * One entry in the weapon picker, showing icon, name and a lock marker, and fading to full opacity
 * when selected and to 0.2 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WeaponSelectItem : UIListItem<WeaponBase>
{
    public Image Icon;
    public TMP_Text NameLabel;
    public GameObject LockedIcon;

    public bool IsLocked { get; private set; }
    private WeaponBase Weapon;
    private bool Selected;

    private CanvasGroup Canvas;
    private float FadeSpeed;

    public override void Init(WeaponBase data)
    {
        Weapon = data;
        Icon.sprite = data.Icon;
        NameLabel.text = data.DisplayName;

        Canvas = GetComponent<CanvasGroup>();
    }

    public void SetLocked(bool locked)
    {
        LockedIcon.SetActive(locked);
        IsLocked = locked;
    }

    public void Select()
    {
        // The list calls Select every frame, so this guard equips every player's weapon only on
        // the frame the item becomes selected.
        if(Selected)
        {
            return;
        }

        Selected = true;
        Singleton<GameManager>.Instance.Players.ForEach(player => player.SetWeapon(Weapon));
    }

    public void Deselect()
    {
        Selected = false;
    }

    void Update()
    {
        if(Canvas != null)
        {
            // SmoothDamp uses a 0.1 s smoothing time, and nothing fades if the object has no
            // CanvasGroup.
            Canvas.alpha = Mathf.SmoothDamp(Canvas.alpha, Selected ? 1f : 0.2f, ref FadeSpeed, 0.1f);
        }
    }
}
