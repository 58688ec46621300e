/*
 * Fires three projectiles per shot, one along the aim and two rotated Angle degrees to either side
 * about the view axis, gated by Cooldown. Player owners are pushed back opposite the aim, and the
 * camera punches the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class Shotgun : WeaponBase
{
    public float Cooldown = 0.1f;
    public float Angle = 15f;
    public float KnockbackForce = 10f;
    public CombatDamageDealer Projectile;

    private float LastFire;

    public override void FirePressed()
    {
        base.FirePressed();

        if(Time.time >= LastFire + Cooldown)
        {
            List<Vector3> aims = new List<Vector3>();
            aims.Add(Owner.Aim);
            // With Angle 15 the three shots span 30 degrees in total.
            aims.Add(Quaternion.AngleAxis(Angle, Vector3.back) * Owner.Aim);
            aims.Add(Quaternion.AngleAxis(-Angle, Vector3.back) * Owner.Aim);

            foreach(Vector3 aim in aims)
            {
                CombatDamageDealer instance = CombatDamageDealer.Spawn(Projectile, Owner);
                instance.transform.position = transform.position;
                instance.transform.rotation = Quaternion.FromToRotation(Vector3.up, aim);
            }

            LastFire = Time.time;

            // Only TwinstickPlayer owners get knockback; other owners fire without recoil.
            if(Owner is TwinstickPlayer)
            {
                (Owner as TwinstickPlayer).AddKnockback(-Owner.Aim.normalized * KnockbackForce);
            }

            Singleton<AudioPlayer>.Instance.Play(FireSFX, transform.position + Owner.Aim.v3());
            Camera.main.transform.DOPunchPosition(-Owner.Aim * 0.3f, 0.1f);
        }
    }
}
