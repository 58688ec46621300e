using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new run of the program would: the game's statics as they started, no
/// saved settings and a freshly built scene.
/// </summary>
public abstract class SceneTest
{
    static Dictionary<FieldInfo, object> initialStatics;
    protected readonly ArenaScene Scene;

    protected SceneTest()
    {
        initialStatics ??= typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (var (field, value) in initialStatics)
            field.SetValue(null, value is ICollection ? System.Activator.CreateInstance(value.GetType()) : value);
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        Scene = ArenaScene.Build();
    }

    /// <summary>Presses a key for one frame.</summary>
    protected static void Tap(InControl.Key key)
    {
        Headless.SimInput.Press(key);
        Headless.Host.Step();
        Headless.SimInput.Release(key);
    }

    /// <summary>Starts a round as the Play button does and waits until the title screen has gone.</summary>
    protected void PressPlay()
    {
        Headless.Host.Step();
        Scene.PlayButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Headless.Host.Run(0.8f);
    }
}
