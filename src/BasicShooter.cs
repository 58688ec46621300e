/*
 * Fires one projectile along the owner's aim per accepted press, no more often than Cooldown, with
 * a sound just ahead of the weapon and an optional camera punch along the aim.
 */
using UnityEngine;
using DG.Tweening;
public class BasicShooter : WeaponBase
{
    public float Cooldown = 0.1f;
    public CombatDamageDealer Projectile;

    private float LastFire;
    public bool CameraShake;

    public override void FirePressed()
    {
        base.FirePressed();

        // LastFire starts at 0, so a 0.1 s cooldown allows at most ten shots per second.
        if(Time.time >= LastFire + Cooldown)
        {
            CombatDamageDealer instance = CombatDamageDealer.Spawn(Projectile, Owner);
            instance.transform.position = transform.position;
            instance.transform.rotation = Quaternion.FromToRotation(Vector3.up, Owner.Aim);

            LastFire = Time.time;

            Singleton<AudioPlayer>.Instance.Play(FireSFX, transform.position + Owner.Aim.v3());

            if(CameraShake) { Camera.main.transform.DOPunchPosition(Owner.Aim * 0.05f, 0.2f); }
        }
    }
}
