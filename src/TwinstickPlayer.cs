/*
 * Drives the player character from InControl actions: movement, knockback and aiming run in
 * FixedUpdate, while dash and fire input run in Update. Aim comes from the right stick, bent
 * toward a nearby enemy by aim assist and smoothed as a damped angle, or straight from the mouse
 * when the UI reports mouse use. A dash sets its own velocity, ignores enemy and projectile
 * collisions and blocks damage and firing; a DOTween sequence then restores collisions and, after
 * a cooldown, allows the next dash. Dying ends the game.
 */
using DG.Tweening;
using UnityEngine;

public class TwinstickPlayer : CombatEntity
{
    /// <summary>
    /// Serves as both the radius of the assist circle cast and how far ahead of the player it
    /// starts.
    /// </summary>
    public float AimAssist = 10;
    public float Speed = 1f;
    public float DashLength = 0.5f;
    public float DashCooldown = 0.5f;
    public float DashSpeed = 1.5f;
    bool CanDash = true;
    float AimVelocity;
    public Rigidbody2D PhysicsBody;
    public SpriteRenderer MainSprite;
    private TwinstickPlayerActions Controls;
    private Vector2 DashDirection;
    public bool IsDashing { get; private set; }

    /// <summary>
    /// Dash does nothing while this is false.
    /// </summary>
    public bool DashAllowed = false;

    public WeaponBase Weapon;
    public Transform WeaponParent;
    public Transform Reticle;
    public Vector2 KnockbackForce;
    /// <summary>
    /// Damping velocity for SmoothDamp on KnockbackForce.
    /// </summary>
    private Vector2 KnockbackDampSpeed;


    override protected void Start()
    {
        base.Start();
        Controls = TwinstickPlayerActions.Create();
    }

    public void AddKnockback(Vector2 amt)
    {
        KnockbackForce += amt;
        // Resets damping so the new push decays afresh over about 0.1 s.
        KnockbackDampSpeed = Vector2.zero;
    }

    private void OnEnable()
    {
        // Pops the player in from zero scale whenever the object is enabled; OnDisable kills the
        // tween.
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);

    }

    private void OnDisable()
    {
        DOTween.Kill(transform);
    }


    private void FixedUpdate()
    {
        if (GameManager.IsPaused)
        {
            return;
        }



        var speedMod = 1f;
        if (Controls.Fire.IsPressed && Weapon != null)
        {
            // Holding fire with a weapon scales both walking and dashing speed.
            speedMod = Weapon.SpeedModWhileFiring;
        }

        if (IsDashing)
        {
            PhysicsBody.velocity = DashDirection * DashSpeed * speedMod;
        }
        else
        {
            PhysicsBody.velocity = Controls.Move.Value * Speed * speedMod;
        }

        // Knockback is added on top of input or dash velocity, then decays toward zero.
        PhysicsBody.velocity += KnockbackForce;

        KnockbackForce = Vector2.SmoothDamp(KnockbackForce, Vector2.zero, ref KnockbackDampSpeed, 0.1f);

        // 0.2 squared is 0.04, compared with the squared stick magnitude.
        var minAim = 0.2f * 0.2f; // 20% deadzone

        if (Controls.Aim.Value.sqrMagnitude > minAim)
        {


            var aimDir = Controls.Aim.Value.normalized;


            // No distance is given, so the cast runs unbounded along the aim.
            foreach (var hit in Physics2D.CircleCastAll((Vector2)transform.position + aimDir * AimAssist, AimAssist, aimDir))
            {
                float angle = Vector2.Angle(aimDir, (hit.collider.transform.position - transform.position).normalized);

                var dist = (hit.collider.transform.position - transform.position).magnitude;
                // Allowed angle shrinks with the square root of distance: 90 degrees at 4 units,
                // 18 degrees at 100.
                var tolerance = 180 / Mathf.Pow(dist, 0.5f);

                if (angle < tolerance)
                {
                    var entity = hit.collider.GetComponentInParent<CombatEntity>();
                    if (entity != null && entity.Team != Team)
                    {
                        var rb = entity.GetComponentInChildren<Rigidbody2D>();
                        if (rb != null)
                        {
                            // Leads a moving target by its velocity times half a physics step.
                            aimDir = (entity.transform.position + rb.velocity.v3() * Time.fixedDeltaTime / 2 - transform.position).normalized;
                        }
                        else
                        {
                            aimDir = (entity.transform.position - transform.position).normalized;
                        }


                        // The first enemy that qualifies in hit order sets the aim.
                        break;
                    }
                }
            }



            // Used as the smoothing time, so a larger setting turns faster; setting 2 gives 0.5 s.
            var sensitivity = 1 / FancyQualitySettings.GetVariable<float>(FancyQualitySettings.Setting.ControllerAimSensitivity);

            if (Controls.Fire.IsPressed && Weapon != null)
            {
                // An AimModWhileFiring below 1 lengthens smoothing, slowing turns while firing.
                sensitivity /= Weapon.AimModWhileFiring;
            }


            // Angles are measured from up around z so SmoothDampAngle handles the 0/360 wrap.
            var targetAngle = Quaternion.FromToRotation(Vector3.up, aimDir).eulerAngles.z;
            var currentAngle = Quaternion.FromToRotation(Vector3.up, Aim).eulerAngles.z;

            currentAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref AimVelocity, sensitivity);

            aimDir = Quaternion.AngleAxis(currentAngle, Vector3.forward) * Vector3.up;



            Aim = aimDir;
        }

        // Mouse overrides stick aim; Aim is the unnormalized offset from player to cursor.
        if (UIManager.Instance.IsMouseActive)
        {
            // Screen depth equal to minus the camera's z puts the point on the z = 0 plane.
            Aim = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.back * Camera.main.transform.position.z) - transform.position;
        }
    }

    void Update()
    {
        if (GameManager.IsPaused)
        {
            return;
        }

        if (Controls.Dash.WasPressed)
        {
            Dash();
        }


        if (Weapon != null)
        {
            if (Controls.Fire.WasPressed && !IsDashing)
            {
                // A fresh press drops leftover angular speed from aim smoothing.
                AimVelocity = 0f;
                Weapon.FirePressed();
            }
            if (Weapon.CanHoldToFire && Controls.Fire.IsPressed && !IsDashing)
            {
                Weapon.FirePressed();
            }
            // Releasing during a dash stops any held fire for its length.
            if (Controls.Fire.WasReleased || IsDashing)
            {
                Weapon.FireReleased();
            }

        }

        Reticle.transform.rotation = Quaternion.FromToRotation(Vector3.up, Aim);

    }

    private void Dash()
    {
        if (!CanDash || !DashAllowed)
        {
            return;
        }

        // No dash without move input, since direction comes from it.
        if (Controls.Move.Value.sqrMagnitude < 0.001f)
        {
            return;
        }

        CanDash = false;

        IsDashing = true;

        DashDirection = Controls.Move.Value.normalized;

        // Layer collision settings are global, so every object on these layers passes through
        // during the dash.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), true);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Projectiles"), true);
        // Each yoyo tween runs there and back over DashLength in total.
        MainSprite.transform.DOScale(.5f, DashLength / 2).SetLoops(2, LoopType.Yoyo);
        MainSprite.DOBlendableColor(MainSprite.color * 0.8f, DashLength / 2).SetLoops(2, LoopType.Yoyo);
        var seq = DOTween.Sequence();

        seq.AppendInterval(DashLength);
        // Timeline: the dash ends after DashLength, and dashing is allowed again DashCooldown
        // later; 0.5 and 0.5 give one dash per second.
        seq.AppendCallback(() =>
        {
            IsDashing = false;
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Projectiles"), false);
        });

        seq.AppendInterval(DashCooldown);
        seq.AppendCallback(() =>
        {
            CanDash = true;
        });
    }

    public override bool CanCollideWithProjectiles()
    {
        return !IsDashing;
    }

    public override bool CanDamage()
    {
        return !IsDashing;
    }

    protected override void OnHit(int amount)
    {
        base.OnHit(amount);

        DOTween.Kill(transform);
        transform.localScale = Vector3.one;
        transform.DOShakeScale(0.4f, 0.3f);
        Camera.main.transform.DOShakePosition(0.4f, 1);
    }

    public override void Die(CombatEntity source)
    {
        if (DieSFX != null)
        {
            AudioPlayer.Instance.Play(DieSFX, transform.position);
        }
        // The base Die is not called; the game ends instead.
        GameManager.Instance.EndGame();
    }

    public void SetWeapon(WeaponBase weaponDef)
    {
        if (Weapon != null)
        {
            // The old weapon is destroyed before the new one is made under WeaponParent and bound
            // to this player.
            Destroy(Weapon.gameObject);
        }

        Weapon = Instantiate(weaponDef, WeaponParent, false);
        Weapon.Setup(this);
    }


}
