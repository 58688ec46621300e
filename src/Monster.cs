/*
 * Defines an enemy that acts on a shared tick rather than every frame: each Tick picks one step
 * from its Actions list by tick index, then moves, waits, wanders or fires around the nearest
 * player. Spawning is a DOTween scale-up, and Tick does nothing while tweens run on the transform.
 * Being hit restarts a shake tween, and dying adds this monster's Score to the manager's total
 * when the killer is on the player team. Movement only sets the Rigidbody2D velocity, which
 * persists until a later tick changes it.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster : CombatEntity
{
   public enum Action
    {
        MoveTowards,
        MoveAway,
        ShootAtPlayer,
        Wait,
        Wander,
        ShootQuad,
        ShootOct
    }

    /// <summary>
    /// Played in order and looped: a tick uses Actions[tickIndex % Count].
    /// </summary>
    public List<Action> Actions = new List<Action>();
    public int Score = 100;
    public float Speed = 1f;
    protected Rigidbody2D PhysicsBody;
    public WeaponBase Weapon;
    /// <summary>
    /// Set by PlaySpawnAnim; cleared by the spawn tween's OnComplete or by Tick once no tweens
    /// remain on the transform.
    /// </summary>
    protected bool IsSpawning = false;

    public AudioClip ShootSFX;


    protected override void Start()
    {
        base.Start();

        PhysicsBody = GetComponent<Rigidbody2D>();
        if (Weapon != null)
        {
            Weapon.Setup(this);
        }
    }

    public virtual void Tick(int tickIndex)
    {
        if (IsSpawning)
        {

            // Checking live tweens matters because OnHit kills the spawn tween without completing
            // it, so its OnComplete never clears the flag; the monster then waits out the 0.3 s
            // hit shake instead.
            var tweens = DOTween.TweensByTarget(transform);
            if (tweens == null || tweens.Count == 0)
            {
                IsSpawning = false;
            }
            else
            {
                return;
            }
        }

        if (Actions.Count <= 0)
        {
            return;
        }
        // Example: with three actions, tick 7 selects Actions[1].
        var action = Actions[tickIndex % Actions.Count];

        // Orders players by squared distance, which ranks the same as true distance without square
        // roots.
        var closestPlayer = GameManager.Instance.Players.OrderBy(player => { return (player.transform.position - transform.position).sqrMagnitude; }).First();

        switch (action)
        {
            case Action.MoveTowards:
                Move((closestPlayer.transform.position - transform.position).normalized);
                break;
            case Action.MoveAway:
                Move((transform.position - closestPlayer.transform.position).normalized);
                break;
            case Action.Wait:
                Move(Vector3.zero);
                break;
            case Action.Wander:
                // Random unit direction, reversed when a ray as long as three ticks of movement
                // meets a wall or another combat entity; Speed 2 and TickTime 1 give a 6-unit ray.
                Vector3 direction = Random.insideUnitCircle.normalized;
            
                foreach(var hit in Physics2D.RaycastAll(transform.position, direction, Speed * MonsterManager.Instance.TickTime * 3 ))
                {
                    if( GameManager.Instance.Walls.Contains(hit.collider.gameObject))
                    {
                        direction = -direction;
                        break;
                    }
                    var entity = hit.collider.GetComponentInParent<CombatEntity>();
                    // Excludes this monster so its own collider does not flip the direction.
                    if( entity != null && entity != this)
                    {
                        direction = -direction;
                        break; 
                    }
                }
                Move(direction);
                break;
            case Action.ShootAtPlayer:
                // Shooting actions also stop the monster so it fires standing still.
                PlayShootSFX();
                Move(Vector3.zero);
                Shoot((closestPlayer.transform.position - transform.position).normalized);
                break;
            case Action.ShootQuad:
                PlayShootSFX();
                Move(Vector3.zero);
                Shoot(Vector3.up);
                Shoot(Vector3.down);
                Shoot(Vector3.left);
                Shoot(Vector3.right);
                break;
            case Action.ShootOct:
                PlayShootSFX();
                Move(Vector3.zero);
                Shoot(Vector3.up);
                Shoot(Vector3.down);
                Shoot(Vector3.left);
                Shoot(Vector3.right);
                // Diagonals are passed unnormalized, length about 1.41, unlike the axis
                // directions.
                Shoot(Vector3.up + Vector3.left);
                Shoot(Vector3.up + Vector3.right);
                Shoot(Vector3.down + Vector3.left);
                Shoot(Vector3.down + Vector3.right);
                break;

        }
    }

    protected override void OnHit(int amount)
    {
        base.OnHit(amount);

        // Kills the spawn or earlier shake tween and resets scale first, so the shake always
        // starts from full size.
        DOTween.Kill(transform);
        transform.localScale = Vector3.one;
        transform.DOShakeScale(0.3f, 0.3f);
    }

    public void PlaySpawnAnim()
    {
        IsSpawning = true;
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic).OnComplete(() => { IsSpawning = false; });
    }

    protected void Move(Vector3 direction)
    {
        if (PhysicsBody != null)
        {
            // Velocity is direction times Speed; a zero vector stops the body.
            PhysicsBody.velocity = direction * Speed;
        }
    }

    protected void Shoot(Vector2 direction)
    {
        if (Weapon != null)
        {
            // Sets the inherited Aim, then presses and releases in the same call, so each Shoot is
            // one trigger pull in that direction.
            Aim = direction;
            Weapon.FirePressed();
            Weapon.FireReleased();
        }
    }

    public override void Die(CombatEntity killer)
    {
        // Stops tweens on the transform before the base death runs.
        DOTween.Kill(transform);

        // Only kills by the player team add score.
        if (killer != null && killer.Team == CombatTeam.Player)
        {
            MonsterManager.Instance.Score += Score;
        }
        base.Die(killer);
    }

    public void PlayShootSFX()
    {
        if(ShootSFX != null)
        {
            AudioPlayer.Instance.Play(ShootSFX, transform.position);
        }
    }
}
