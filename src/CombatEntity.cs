/*
 * Holds a team and hit points and handles taking damage, healing and death. Damage checks team,
 * liveness and CanDamage, then subtracts the amount and runs the OnDamage event and OnHit hook. At
 * zero or below it spawns the death object, fires OnDie and calls Die. Otherwise it plays the hit
 * sound. Subclasses override the virtual hooks, and Die destroys the object by default.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CombatEntity : MonoBehaviour
{
    [Serializable]
    public class CombatEntityCallback : UnityEvent<CombatEntity> { }

    public enum CombatTeam
    {
        Player,
        Enemy,
        None
    }

    public CombatTeam Team;
    public int MaxHP = 100;
    public int CurrentHP;

    public CombatEntityCallback OnDamage;
    public CombatEntityCallback OnHealed;
    public CombatEntityCallback OnDie;

    public GameObject SpawnOnDeath;


    public AudioClip HitSFX;
    public AudioClip DieSFX;

    public Vector2 Aim {get;set;} = Vector2.up;

    public virtual bool CanCollideWithProjectiles()
    {
        return true;
    }

    public virtual bool CanDamage()
    {
        return true;
    }

    protected virtual void Start() 
    {
        // CurrentHP is filled only in Start, so damage taken before then works on the inspector
        // value.
        CurrentHP = MaxHP;
    }

    public void Damage(int amount, CombatEntity source)
    {
        if (source != null && source.Team == Team)
            return;

        // Already dead entities ignore further damage, so Damage fires OnDie at most once.
        if (CurrentHP <= 0)
            return;

        if (!CanDamage())
            return;

        // The amount is not clamped, so hit points can go below zero.
        CurrentHP -= amount;

        OnDamage.Invoke(this);
        OnHit(amount);

        if (CurrentHP <= 0)
        {
            if (SpawnOnDeath != null)
            {
                Instantiate(SpawnOnDeath, transform.position, transform.rotation);
            }

            OnDie.Invoke(this);
            Die(source);
        }
        else
        {
            if (HitSFX != null)
                Singleton<AudioPlayer>.Instance.Play(HitSFX, transform.position);
        }
    }

    protected virtual void OnHit(int amount)
    {

    }

    public void Heal(int amount, CombatEntity source)
    {
        int before = CurrentHP;
        // For example, with MaxHP 100, CurrentHP 90 and a heal of 25, HP becomes 100 and OnHeal
        // receives 10, the amount actually restored.
        CurrentHP = Mathf.Min(MaxHP, CurrentHP + amount);
        OnHealed.Invoke(source);
        OnHeal(CurrentHP - before);
    }

    protected virtual void OnHeal(int amount)
    {

    }

    /// <summary>
    /// Skips every Damage check and the death spawn, so repeated calls fire OnDie again.
    /// </summary>
    public void Kill()
    {
        CurrentHP = 0;

        OnDie.Invoke(this);
        Die(null);
    }

    public virtual void Die(CombatEntity killer)
    {
        if (DieSFX != null)
            Singleton<AudioPlayer>.Instance.Play(DieSFX, transform.position);

        Destroy(gameObject);
    }
}
