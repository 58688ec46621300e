/*
 * Base for weapons: it holds display and unlock data, movement and aim modifiers while firing, the
 * fire sound and the Owner set by Setup, which subclasses read when firing.
 */
using UnityEngine;

public class WeaponBase : MonoBehaviour
{
    [Header("Meta Info")]
    public Sprite Icon;
    public string DisplayName;
    public int UnlockThreshold;

    [Header("Player Controls")]
    public float SpeedModWhileFiring = 0.5f;
    public float AimModWhileFiring = 0.5f;
    public bool CanHoldToFire;

    [Space]
    public AudioClip FireSFX;

    public CombatEntity Owner { get; set; }

    public virtual void Setup(CombatEntity owner)
    {
        Owner = owner;
    }

    public virtual void FirePressed()
    {
    }

    public virtual void FireReleased()
    {
    }
}
