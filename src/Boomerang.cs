/*
 * Throws a single reusable projectile that flies out until it passes MaxDistance from the owner,
 * hits a wall, or fire is pressed again. It then steers back toward the owner at a boosted speed
 * and is caught within one unit. FirePressed, the wall-hit callback and Update share the returning
 * flag and the pooled instance. The return sound plays only when returning first turns on.
 */
using UnityEngine;
using DG.Tweening;

public class Boomerang : WeaponBase
{
    public CombatDamageDealer Projectile;
    private CombatDamageDealer projectileInstance;
    private bool returning;

    private float baseSpeed;

    public float MaxDistance = 10f;
    public float ReturningModifier = 1.2f;

    public AudioClip ReturnSFX;
    
    void Start()
    {
        // Speed is read from the prefab once, so each throw can restore it after a return has
        // boosted it.
        baseSpeed = Projectile.GetComponent<RigidMover>().Speed;
    }

    public override void FirePressed()
    {
        base.FirePressed();

        // The instance is spawned once and hidden, and the hit listener is added only here, so it
        // is never registered twice.
        if(projectileInstance == null)
        {
            projectileInstance = CombatDamageDealer.Spawn(Projectile, Owner);
            projectileInstance.gameObject.SetActive(false);
            projectileInstance.HitAnything.AddListener(OnHitSomething);
        }

        if(!projectileInstance.gameObject.activeSelf)
        {
            projectileInstance.gameObject.SetActive(true);
            projectileInstance.transform.position = transform.position;
            projectileInstance.transform.up = Owner.Aim;
            projectileInstance.GetComponent<RigidMover>().Speed = baseSpeed;

            Singleton<AudioPlayer>.Instance.Play(FireSFX, transform.position + Owner.Aim.v3());

            returning = false;
        }

        else
        {
            if(!returning)
            {
                Singleton<AudioPlayer>.Instance.Play(ReturnSFX, projectileInstance.transform.position);
            }
            returning = true;
        }
    }

    private void OnHitSomething(CombatDamageDealer dealer, Collider2D collider)
    {
        if(!returning)
        {
            if(Singleton<GameManager>.Instance.Walls.Contains(collider.gameObject))
            {
                Singleton<AudioPlayer>.Instance.Play(ReturnSFX, projectileInstance.transform.position);
                returning = true;
            }
        }
    }

    void Update()
    {
        if(projectileInstance != null && projectileInstance.gameObject.activeSelf)
        {
            if(!returning)
            {
                // Squared distances avoid a square root: a MaxDistance of 10 compares against 100.
                if( (projectileInstance.transform.position - Owner.transform.position).sqrMagnitude > MaxDistance * MaxDistance)
                {
                    Singleton<AudioPlayer>.Instance.Play(ReturnSFX, projectileInstance.transform.position);
                    returning = true;
                }
            }

            if(returning)
            {
                projectileInstance.transform.up = (Owner.transform.position - projectileInstance.transform.position).normalized;

                // Caught once within one unit (squared distance below 1), and the instance is
                // hidden for the next throw.
                if( (projectileInstance.transform.position - Owner.transform.position).sqrMagnitude < 1f)
                {
                    Camera.main.transform.DOPunchPosition(projectileInstance.transform.up * 0.2f, 0.3f);
                    returning = false;
                    projectileInstance.gameObject.SetActive(false);
                }

                // This boost stays on the pooled instance, which is why a new throw resets Speed.
                projectileInstance.GetComponent<RigidMover>().Speed = baseSpeed *  ReturningModifier;
            }
        }
    }
}
