/*
 * Turns a bullet a little each frame toward the nearest player.
 */
using System.Linq;
using UnityEngine;

public class HomingBullet : CombatDamageDealer
{
    public float HomeAmount = 10f;

    private void Update()
    {
        var target = Singleton<GameManager>.Instance.Players.OrderBy(item => (item.transform.position - transform.position).sqrMagnitude).First();
        // Rotation is capped at HomeAmount degrees per second. At 10 and 60 frames per second,
        // that is about 0.17 degrees per frame.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.FromToRotation(Vector3.up, (target.transform.position - transform.position).normalized), HomeAmount * Time.deltaTime);

        // All but the z rotation is dropped, so the bullet stays flat in 2D.
        transform.rotation = Quaternion.Euler(0f, 0f, transform.rotation.eulerAngles.z);
    }
}
