/*
 * Drives a melee monster that walks toward the nearest player and, once that player is within
 * ChargeDist, alternates between a wind-up tick and a lunge tick. The shared HasSignaled flag
 * carries that alternation from one Tick to the next, and ShrinkTransform's scale shows which
 * phase the monster is in.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

public class ChargingMonster : ChaseMonster
{
    public float ChargeDist = 5f;
    public float ChargeSpeedMod = 4f;
    private bool HasSignaled = false;

    public Transform ShrinkTransform;

    public AudioClip ShrinkSFX;
    public AudioClip ChargeSFX;

    public override void Tick(int tickIndex)
    {
        // The nearest player is found by squared distance, so Players must hold at least one
        // entry, because First throws on an empty sequence.
        var target = Singleton<GameManager>.Instance.Players.OrderBy(player => (player.transform.position - transform.position).sqrMagnitude).First();

        // Squared distances are compared to avoid a square root: with ChargeDist 5, the player
        // must be closer than 25 squared units.
        if ((target.transform.position - transform.position).sqrMagnitude < ChargeDist * ChargeDist)
        {
            if (HasSignaled == false)
            {
                // Wind-up tick: the monster shrinks to half scale, stops, and plays a warning
                // sound, so the next in-range tick performs the charge.
                ShrinkTransform.DOScale(0.5f, 0.1f);
                Move(Vector3.zero);
                HasSignaled = true;
                Singleton<AudioPlayer>.Instance.Play(ShrinkSFX, transform.position);
            }
            else
            {
                ShrinkTransform.DOScale(1f, 0.1f);
                HasSignaled = false;
                // The unit direction is scaled by ChargeSpeedMod, so with 4 the lunge is four
                // times the normal chase speed.
                Move((target.transform.position - transform.position).normalized * ChargeSpeedMod);
                Singleton<AudioPlayer>.Instance.Play(ChargeSFX, transform.position);
            }
        }
        else
        {
            // A uniform half scale gives a sqrMagnitude of 0.75, under 1, so it is restored; full
            // scale (1,1,1) gives 3 and is left alone.
            if (ShrinkTransform.localScale.sqrMagnitude < 1f)
                ShrinkTransform.DOScale(1f, 0.1f);
            Move((target.transform.position - transform.position).normalized);
            HasSignaled = false;
        }
    }

    public override void Die(CombatEntity killer)
    {
        DOTween.Kill(transform);
        base.Die(killer);
    }
}
