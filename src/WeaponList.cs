/*
 * Ordered weapons, each of which unlocks when the saved total score reaches the sum of its own and
 * all earlier thresholds.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class WeaponList : ScriptableObject
{
    public List<WeaponBase> Weapons = new List<WeaponBase>();

    public bool IsUnlocked(WeaponBase weapon)
    {
        int TotalScore = FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.TotalScore);

        int Threshold = 0;
        // Thresholds 0, 100 and 200 unlock the third weapon at 300; a weapon not in the list
        // returns false.
        for(int i = 0; i < Weapons.Count; i++)
        {
            Threshold += Weapons[i].UnlockThreshold;
            if(weapon == Weapons[i] && Threshold <= TotalScore)
            {
                return true;
            }
        }

        return false;
    }
}
