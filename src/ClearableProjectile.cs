using System.Collections.Generic;
using UnityEngine;

namespace IxviRen
{
    /// <summary>
    /// Marks a projectile that ClearAll removes. Live projectiles are registered while enabled.
    /// </summary>
    public class ClearableProjectile : MonoBehaviour
    {
        private static List<ClearableProjectile> AllProjectiles = new List<ClearableProjectile>();

        private void OnEnable()
        {
            AllProjectiles.Add(this);
        }

        private void OnDisable()
        {
            AllProjectiles.Remove(this);
        }

        public static void ClearAll()
        {
            AllProjectiles.ForEach(projectile => Destroy(projectile.gameObject));
        }
    }
}
