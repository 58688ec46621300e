using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings kept in PlayerPrefs under each setting's name. A value that was never set reads its
/// default, and every value set is saved at once.
/// </summary>
public static class FancyQualitySettings
{
    public enum Setting
    {
        TotalScore,
        LastScore,
        SelectedWeapon,
        ControllerAimSensitivity,
        ChangePaletteWithWave
    }

    private static readonly Dictionary<Setting, object> Defaults = new Dictionary<Setting, object>()
    {
        { Setting.TotalScore, 0 },
        { Setting.LastScore, 0 },
        { Setting.SelectedWeapon, 0 },
        // TwinstickPlayer uses the inverse as the aim's smoothing time.
        { Setting.ControllerAimSensitivity, 10f },
        { Setting.ChangePaletteWithWave, true },
    };

    public static T GetVariable<T>(Setting setting)
    {
        string key = setting.ToString();
        object value = Defaults[setting];

        if (PlayerPrefs.HasKey(key))
        {
            if (value is float)
            {
                value = PlayerPrefs.GetFloat(key);
            }
            else if (value is bool)
            {
                value = PlayerPrefs.GetInt(key) != 0;
            }
            else
            {
                value = PlayerPrefs.GetInt(key);
            }
        }
        return (T)value;
    }

    public static void SetVariable<T>(Setting setting, T value)
    {
        string key = setting.ToString();

        if (value is float f)
        {
            PlayerPrefs.SetFloat(key, f);
        }
        else if (value is bool b)
        {
            PlayerPrefs.SetInt(key, b ? 1 : 0);
        }
        else
        {
            PlayerPrefs.SetInt(key, (int)(object)value);
        }
        SaveSettings();
    }

    public static void SaveSettings()
    {
        PlayerPrefs.Save();
    }
}
