using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a freshly built scene with no saved settings.</summary>
public abstract class SceneTest
{
    protected readonly ArenaScene Scene;

    protected SceneTest()
    {
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        Scene = ArenaScene.Build();
    }
}
