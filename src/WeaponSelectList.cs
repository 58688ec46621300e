/*
 * Horizontal weapon picker. Start builds an item per weapon, marks locked ones and restores the
 * saved choice. Update moves the choice on fresh left or right presses, saves it, highlights the
 * chosen item and slides the row so that item sits at the parent's x zero.
 */
using UnityEngine;

public class WeaponSelectList : UIListOfT<WeaponSelectItem, WeaponBase>
{
    public float ScrollSpeed = 0.2f;

    public WeaponList Weapons;
    private int SelectedIndex; 
    
    private float ScrollVelocity;

    public GameObject LeftArrow;
    public GameObject RightArrow;

    public WeaponSelectItem Selected { get { return instances[SelectedIndex]; } }

    void Start()
    {
        Init(Weapons.Weapons);

        // Items are assumed to line up index for index with Weapons.Weapons.
        for(int i = 0; i < instances.Count; i++)
        {
            bool unlocked = Weapons.IsUnlocked(Weapons.Weapons[i]);
            instances[i].SetLocked(!unlocked);
        }

        SelectedIndex = FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.SelectedWeapon);
        
        // An out-of-range or locked saved index falls back to the last weapon before the first
        // locked one: unlocked, unlocked, locked gives index 1.
        if(SelectedIndex < 0 || SelectedIndex >= Weapons.Weapons.Count || instances[SelectedIndex].IsLocked)
        {
            for(int i = 0; i < Weapons.Weapons.Count; i++)
            {
                if(!Weapons.IsUnlocked(Weapons.Weapons[i]))
                {
                    break;
                }
                SelectedIndex = i;
            }
        }

        Vector3 pos = transform.localPosition;
        // Snaps to the selection at start; Update then eases toward later changes.
        pos.x = -instances[SelectedIndex].transform.localPosition.x;
        transform.localPosition = pos;
    }

    public void Left()
    {
        SelectedIndex = Mathf.Max(0, SelectedIndex - 1);
        FancyQualitySettings.SetVariable<int>(FancyQualitySettings.Setting.SelectedWeapon, SelectedIndex);
    }

    public void Right()
    {
        SelectedIndex = Mathf.Min(Weapons.Weapons.Count - 1, SelectedIndex + 1);
        FancyQualitySettings.SetVariable<int>(FancyQualitySettings.Setting.SelectedWeapon, SelectedIndex);
    }

    void Update()
    {
        // Repeats are skipped, so holding a direction moves only one item.
        if(Singleton<UIManager>.Instance.Controls.Left.WasPressed && !Singleton<UIManager>.Instance.Controls.Left.WasRepeated) { Left(); }   
        if(Singleton<UIManager>.Instance.Controls.Right.WasPressed && !Singleton<UIManager>.Instance.Controls.Right.WasRepeated) { Right(); }

        for(int i = 0; i < instances.Count; ++i)
        {
            if(i == SelectedIndex) { instances[i].Select(); }
            else { instances[i].Deselect(); }
        }

        LeftArrow.SetActive(SelectedIndex > 0);
        RightArrow.SetActive(SelectedIndex < instances.Count - 1);

        Vector3 pos = transform.localPosition;
        float targetX = -instances[SelectedIndex].transform.localPosition.x;
        // SmoothDamp over ScrollSpeed seconds slides the row toward the target.
        pos.x = Mathf.SmoothDamp(pos.x, targetX, ref ScrollVelocity, ScrollSpeed);
        transform.localPosition = pos;
    }
}
