/*
 * Applies damage when this object's trigger overlaps something. A CombatEntity on another team is
 * damaged. Any non-entity collider is reported and can end the object's life. Setup or Spawn sets
 * the owner and copies its team. A hit can spawn an effect at the contact point and destroy this
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CombatDamageDealer : MonoBehaviour
{
    [Serializable]
    public class CombatEntityCallback : UnityEvent<CombatDamageDealer, CombatEntity> { }
    [Serializable]
    public class OtherCallback : UnityEvent<CombatDamageDealer,Collider2D> { }

    public int Damage = 10;

    public bool DestroyOnHitEntity = true;
    public bool DestroyOnHitAnything = true;

    public GameObject SpawnOnHit;

    public CombatEntityCallback HitEntity;
    public OtherCallback HitAnything;

    public CombatEntity.CombatTeam Team = CombatEntity.CombatTeam.None;
    public CombatEntity Owner {get;set;}
    
    public virtual void Setup(CombatEntity owner)
    {
        Owner = owner;

        if (owner != null)
            Team = owner.Team;
    }

    private void OnTriggerEnter2D(Collider2D collision) 
    {
        // Overlaps with other triggers are ignored, so only solid colliders count as hits.
        if (collision.isTrigger)
            return;

        CombatEntity entity = collision.GetComponent<CombatEntity>();

        Vector3 ClosestPoint = collision.ClosestPoint(transform.position);
        // An owner's current team takes priority over the Team field.
        CombatEntity.CombatTeam team = Owner == null ? Team : Owner.Team;//This is for enemy projectiles that don't have an owner, other projectile should have an owner

        if (entity != null)
        {
            // The owner, allies and entities that refuse damage are passed through, with no
            // callback, effect or destruction.
            if (entity != Owner && entity.Team != team && entity.CanDamage())
            {
                HitEntity.Invoke(this, entity);
                // The owner is passed as the source, so CombatEntity.Damage checks the team again
                // against it.
                entity.Damage(Damage, Owner);
                OnHit(entity, ClosestPoint);
            }
        }
        else
        {
            // HitAnything fires for every non-entity hit, even when DestroyOnHitAnything is false.
            HitAnything.Invoke(this, collision);

            if (DestroyOnHitAnything)
            {
                if (SpawnOnHit != null)
                {
                    Instantiate(SpawnOnHit, ClosestPoint, transform.rotation);
                }

                if (DestroyOnHitAnything)
                    Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Subclasses can override this to change what follows a successful entity hit.
    /// </summary>
    protected virtual void OnHit(CombatEntity entity, Vector3 point)
    {
        if (SpawnOnHit != null)
        {
            Instantiate(SpawnOnHit, point, transform.rotation);
        }

        if (DestroyOnHitEntity)
        {
            Destroy(gameObject);
        }
    }

    public static CombatDamageDealer Spawn(CombatDamageDealer prefab, CombatEntity owner)
    {
        // Setup runs after Instantiate returns, so the copy's Awake and OnEnable still see no
        // owner.
        CombatDamageDealer spawn = Instantiate(prefab);
        spawn.Setup(owner);
        return spawn;
    }
}
