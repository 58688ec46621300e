/*
 * Charge-up laser: pressing fire while idle and off cooldown starts a charge in which two
 * indicators slide together and fade in over ChargeLength, and releasing cancels it. Once the
 * charge time passes, Update damages each enemy along the aim once, starts the cooldown and shakes
 * the camera. startTime and cooldownTime are shared by all three methods and use -1 for idle.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Reports a hit only where a ray from the owner through this dealer's position meets the struck
/// entity, using that ray's point; without an owner the given point is used.
/// </summary>
public class LaserDamageDealer : CombatDamageDealer
{
    protected override void OnHit(CombatEntity entity, Vector3 point)
    {
        if(Owner != null)
        {
            foreach(var hit in Physics2D.RaycastAll(Owner.transform.position, (transform.position - Owner.transform.position).normalized))
            {
                // If no collider on the ray belongs to the entity, nothing is passed on and the
                // hit is dropped.
                if(hit.collider.GetComponentInParent<CombatEntity>() == entity)
                {
                    base.OnHit(entity, hit.point);
                    break;
                }
            }
        }
        else
        {
            base.OnHit(entity, point);
        }
    }
}

public class LaserWeapon : WeaponBase
{
    public float ChargeLength = 0.5f;
    public float CooldownLength = 0.5f;

    public SpriteRenderer LeftIndicator;
    public SpriteRenderer RightIndicator;
    public float IndicatorSpread = 2f;

    public ParticleSystem FireParticles;

    public int Damage = 1;
    public float CastRadius = 0.3f;

    private float startTime;
    private float cooldownTime;

    private Tweener LeftIndicatorMove;
    private Tweener RightIndicatorMove;
    private Tweener LeftIndicatorFade;
    private Tweener RightIndicatorFade;

    public AudioClip ChargeSFX;
    private AudioSource ChargeSource;

    public override void Setup(CombatEntity owner)
    {
        base.Setup(owner);
        // Without this both timers start at 0, which fails FirePressed's below-zero test and would
        // block the first charge.
        FireReleased();
    }
    private void OnDisable()
    {
        // Stops a charge in progress, with its tweens and sound, when the weapon is disabled.
        FireReleased();
    }

    public override void FirePressed()
    {
        base.FirePressed();

        if(startTime < 0f && cooldownTime < 0f)
        {
            startTime = Time.time;

            ChargeSource = Singleton<AudioPlayer>.Instance.Play(ChargeSFX, transform.position + Owner.Aim.v3());

            LeftIndicator.transform.localPosition = new Vector3(-IndicatorSpread, LeftIndicator.transform.localPosition.y, LeftIndicator.transform.localPosition.z);
            RightIndicator.transform.localPosition = new Vector3(IndicatorSpread, RightIndicator.transform.localPosition.y, RightIndicator.transform.localPosition.z);

            // InCubic makes the indicators close slowly and then fast, meeting at x 0 at full
            // opacity as the charge time ends.
            LeftIndicatorMove = LeftIndicator.transform.DOLocalMoveX(0f, ChargeLength).SetEase(Ease.InCubic);
            RightIndicatorMove = RightIndicator.transform.DOLocalMoveX(0f, ChargeLength).SetEase(Ease.InCubic);
            LeftIndicatorFade = LeftIndicator.DOFade(1f, ChargeLength).SetEase(Ease.InCubic);
            RightIndicatorFade = RightIndicator.DOFade(1f, ChargeLength).SetEase(Ease.InCubic);
        }
    }

    public override void FireReleased()
    {
        base.FireReleased();

        if(LeftIndicatorMove != null && LeftIndicatorMove.active) { LeftIndicatorMove.Kill(); }
        if(RightIndicatorMove != null && RightIndicatorMove.active) { RightIndicatorMove.Kill(); }
        if(LeftIndicatorFade != null && LeftIndicatorFade.active) { LeftIndicatorFade.Kill(); }
        if(RightIndicatorFade != null && RightIndicatorFade.active) { RightIndicatorFade.Kill(); }

        startTime = -1f;
        cooldownTime = -1f;

        LeftIndicator.color = LeftIndicator.color.SetAlpha(0f);
        RightIndicator.color = RightIndicator.color.SetAlpha(0f);

        if(ChargeSource != null && ChargeSource.isPlaying)
        {
            ChargeSource.Stop();
        }
    }

    void Update()
    {
        // Pressed at 3.0 s with ChargeLength 0.5, it fires on the first frame after 3.5 s.
        if(startTime >= 0f && Time.time > startTime + ChargeLength)
        {
            Singleton<AudioPlayer>.Instance.Play(FireSFX, transform.position + Owner.Aim.v3());

            FireReleased();
            // Set after FireReleased, because FireReleased resets cooldownTime to -1.
            cooldownTime = Time.time;

            FireParticles.Play();

            // Hits everything within CastRadius along the aim out to 1000 units, passing through
            // targets; only other teams take damage, once each.
            var hitEntities = new System.Collections.Generic.HashSet<CombatEntity>();
            foreach(var hit in Physics2D.CircleCastAll(Owner.transform.position, CastRadius, Owner.Aim, 1000))
            {
                var entity = hit.collider.GetComponentInParent<CombatEntity>();
                if(entity != null && entity.Team != Owner.Team && hitEntities.Add(entity))
                {
                    entity.Damage(Damage, Owner);
                }
            }

            Camera.main.transform.DOShakePosition(0.3f, 0.4f);
        }

        // Fired at 3.5 s with CooldownLength 0.5, a new charge can start after 4.0 s.
        if(cooldownTime > 0f && Time.time > cooldownTime + CooldownLength)
        {
            cooldownTime = -1f;
        }


    }
}
