/*
 * Runs a turret whose evenly spaced beams sweep around it, pause on a target, fire, and resume.
 * CurrentState goes from Rotating to Aiming to Firing and back. timer stamps when the current
 * state began, and each of Aiming and Firing lasts half of MonsterManager's TickTime.
 * UpdateRotation keeps the beam and damage visuals aligned with currentRotation.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class LaserTurret : Monster
{
    public float RotationSpeed = 10f;
    public GameObject LaserPrefab;
    public GameObject DamageDealerPrefab;
    public int NumLasers = 4;
    public int HitDamage = 1;
    public float CastWidth = 1f;

    enum State { Rotating, Aiming, Firing }

    /// <summary>
    /// Only Update changes the state, and a state switch within one frame can fall through into the
    /// next state's check.
    /// </summary>
    State CurrentState = State.Rotating;

    List<GameObject> laserInstances = new List<GameObject>();
    List<GameObject> damageInstances = new List<GameObject>();

    /// <summary>
    /// Angle in degrees of beam 0. Beam i is offset by i*360/NumLasers.
    /// </summary>
    private float currentRotation;
    /// <summary>
    /// Stays true from the moment a target is seen until Firing ends, which freezes the sweep
    /// angle.
    /// </summary>
    private bool foundTarget;
    /// <summary>
    /// Full x scale of the damage visual, restored at the moment the turret fires.
    /// </summary>
    private float damageVisualXScale;
    /// <summary>
    /// Holds the Time.time at which the current state began.
    /// </summary>
    private float timer;

    public AudioClip LaserSFX;

    protected override void Start()
    {
        base.Start();

        // About half of turrets spin the other way.
        if (Random.Range(0f, 1f) > 0.5f)
            RotationSpeed = -RotationSpeed;

        // The int overload excludes its upper bound, so the start angle is a whole number from 0
        // to 359.
        currentRotation = Random.Range(0, 360);

        // The prefabs are used as inactive templates. Only the copies made below are shown.
        LaserPrefab.SetActive(false);
        DamageDealerPrefab.gameObject.SetActive(false);

        for (int x = 0; x < NumLasers; x++)
        {
            GameObject laserInstance = Instantiate(LaserPrefab, transform);
            laserInstances.Add(laserInstance);
            laserInstance.SetActive(true);

            GameObject damageInstance = Instantiate(DamageDealerPrefab, transform);
            damageInstances.Add(damageInstance);
            damageInstance.SetActive(true);
            var scale = damageInstance.transform.localScale;
            damageVisualXScale = scale.x;
            // Damage visuals start with zero width and become visible only when the turret fires.
            scale.x = 0f;
            damageInstance.transform.localScale = scale;
        }

        UpdateRotation();
    }

    private void Update()
    {
        if(GameManager.IsPaused)
        {
            // Time.time keeps running while paused, so moving the stamp forward by each paused
            // frame keeps the elapsed time in a state unchanged.
            timer += Time.deltaTime;
            return;
        }

        if (IsSpawning) return;

        if (CurrentState == State.Rotating)
        {
            if (!foundTarget)
                currentRotation += RotationSpeed * Time.deltaTime;

            UpdateRotation();

            if (!foundTarget)
            {
                for (int i = 0; i < NumLasers; i++)
                {
                    // With 4 lasers at currentRotation 30, the beams point at 30, 120, 210 and 300
                    // degrees.
                    float rotation = currentRotation + i * 360f / NumLasers;
                    var direction = Quaternion.AngleAxis(rotation, Vector3.forward) * Vector3.up;

                    // CircleCastAll returns every collider along the line, so beams pass through
                    // walls and other obstacles.
                    var hits = Physics2D.CircleCastAll(transform.position, CastWidth, direction);
                    foreach(var hit in hits)
                    {
                        var entity = hit.transform.GetComponentInParent<CombatEntity>();
                        if (entity != null && entity.Team != Team)
                        {
                            CurrentState = State.Aiming;
                            timer = Time.time;
                            foundTarget = true;
                            // The break leaves only this beam's hits. The remaining beams are
                            // still cast, but the state is already Aiming.
                            break;
                        }
                    }
                }
            }
        }

        if(CurrentState == State.Aiming)
        {
            // The beams stay at the angles where the target was seen, and hits are cast again at
            // the end of the aim time. An entity that has moved off every line by then takes no
            // damage.
            if(Time.time > timer + Singleton<MonsterManager>.Instance.TickTime / 2f)
            {
                var hitEntities = new HashSet<CombatEntity>();
                for (int i = 0; i < NumLasers; i++)
                {
                    float rotation = currentRotation + i * 360f / NumLasers;
                    var direction = Quaternion.AngleAxis(rotation, Vector3.forward) * Vector3.up;

                    var hits = Physics2D.CircleCastAll(transform.position, CastWidth, direction);
                    foreach (var hit in hits)
                    {
                        var entity = hit.transform.GetComponentInParent<CombatEntity>();
                        if (entity != null && entity.Team != Team && hitEntities.Add(entity))
                        {
                            // An entity on more than one beam line, or hit by several colliders,
                            // takes damage once per shot.
                            entity.Damage(HitDamage, this);
                        }
                    }
                }

                foreach(var instance in damageInstances)
                {
                    var scale = instance.transform.localScale;
                    // Each damage visual snaps to full width and then narrows to zero over 0.3
                    // seconds as the beam flash.
                    scale.x = damageVisualXScale;
                    instance.transform.localScale = scale;
                    instance.transform.DOScaleX(0f, 0.3f);
                }

                Singleton<AudioPlayer>.Instance.Play(LaserSFX, transform.position);

                CurrentState = State.Firing;
                timer = Time.time;
            }
        }

        if(CurrentState == State.Firing)
        {
            // After another half tick, sweeping resumes.
            if(Time.time > timer + Singleton<MonsterManager>.Instance.TickTime / 2f)
            {
                CurrentState = State.Rotating;
                foundTarget = false;
            }
        }
    }

    private void UpdateRotation()
    {
        for (int i = 0; i < laserInstances.Count; i++)
        {
            // Only the z angle is replaced; the x and y angles of each instance are kept.
            var euler = laserInstances[i].transform.rotation.eulerAngles;
            euler.z = currentRotation + i * 360f / laserInstances.Count;
            laserInstances[i].transform.rotation = Quaternion.Euler(euler);
        }

        for (int i = 0; i < damageInstances.Count; i++)
        {
            var euler = damageInstances[i].transform.rotation.eulerAngles;
            euler.z = currentRotation + i * 360f / damageInstances.Count;
            damageInstances[i].transform.rotation = Quaternion.Euler(euler);
        }
    }
}
