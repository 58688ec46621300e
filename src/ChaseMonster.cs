/*
 * Gives a chasing monster a damage collider that it owns, and makes the monster kill itself once
 * that collider hits an entity.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ChaseMonster : Monster
{
    public CombatDamageDealer DamageCollider;

    protected override void Start()
    {
        base.Start();
        DamageCollider.Owner = this;
        DamageCollider.HitEntity.AddListener(OnHitEnemy);
    }

    void OnHitEnemy(CombatDamageDealer source, CombatEntity hit)
    {
        Kill();
    }
}
