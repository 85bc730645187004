using System;
using System.IO;
using System.Linq;
using MelonLoader;
using SpookyScarySkeletons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class, so that the tests run one after another over the stand-ins' static state.
public class SkeletonsTests
{
    const string Basement = "[SCENE SETUP]/Geometry/EnemiesSpawner/InfinityWaveSpawner";
    const string DefaultPath = "EnemiesSpawner/InfinityWaveSpawner";
    readonly SkeletonsClass Mod = new SkeletonsClass();
    InfinityWaveSpawner Spawner;

    // Ends the passes left running and starts the mod, which reloads the settings from the file,
    // setting back those that an earlier test changed.
    public SkeletonsTests()
    {
        for (int i = 0; i < 50; i++)
        {
            MelonCoroutines.Advance(1);
        }
        Mod.OnApplicationStart();
    }

    HealthContainer[] Level(string scene, string path, int alive, int dead)
    {
        // Clearing the roots drops the previous test's objects, so a lookup by path can only reach
        // this scene's spawner.
        SceneManager.LoadScene(scene);
        Transform parent = null;
        foreach (string name in path.Split('/'))
        {
            parent = new GameObject(name, parent).transform;
        }
        Spawner = parent.gameObject.AddComponent<InfinityWaveSpawner>();
        Spawner.IsSpawning = true;
        // With alive 1 and dead 2, enemy 0 stays alive while 1 and 2 are killed, ending at
        // HealthPercent 0.
        HealthContainer[] enemies = Enumerable.Range(0, alive + dead).Select(i => Spawner.Spawn()).ToArray();
        Array.ForEach(enemies.Skip(alive).ToArray(), Spawner.Kill);
        // The mod hears of the scene only once its spawner and enemies exist.
        Mod.OnSceneWasLoaded(0, scene);
        return enemies;
    }

    // A key marked before the call is down in the first frame.
    void Frames(int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            Mod.OnUpdate();
            // Clearing after OnUpdate keeps a key down for exactly one frame.
            Input.KeysDown.Clear();
            // At 0.05 seconds a frame, twenty frames give coroutines one second.
            MelonCoroutines.Advance(0.05f);
        }
    }

    /// <summary>
    /// Spawn puts the HealthContainer at root child 0, then child 0, then child 0, so three parent
    /// steps reach the enemy's root.
    /// </summary>
    static Transform Root(HealthContainer enemy) => enemy.transform.parent.parent.parent;

    static bool OuterShown(HealthContainer enemy) => Root(enemy).GetChild(1).GetChild(6).gameObject.activeSelf;

    static bool[] PartsShown(HealthContainer enemy) =>
        new[] { 0, 10, 13 }.Select(i => Root(enemy).GetChild(0).GetChild(1).GetChild(i).gameObject.activeSelf).ToArray();

    [Fact]
    public void StartSavesTheDefaultSettings()
    {
        // Without the file, CreateEntry finds no saved value and takes the defaults the mod
        // passes, which the assertion expects written back.
        File.Delete("UserData/MelonPreferences.cfg");
        Mod.OnApplicationStart();
        Assert.Equal(new[] { "[SkeletonSettings]", "SkeletonsFallApart = False", "SkeletonsAlwaysOn = True" },
            File.ReadAllLines("UserData/MelonPreferences.cfg"));
    }

    [Theory]
    [InlineData("EnemyTesting AUGUST", "[SCENE]/Environment/Interactive/InfinityWaveSpawner", true)]
    [InlineData("Basement", Basement, true)]
    [InlineData("Kowloon 2", "KOWLOON 2/EnemiesSpawner/InfinityWaveSpawner", true)]
    [InlineData("RoofTop Level", "EnemiesSpawner (1)/InfinityWaveSpawner", true)]
    [InlineData("Another Level", DefaultPath, true)]
    [InlineData("MainMenu2021", DefaultPath, false)]
    [InlineData("Start Screen", DefaultPath, false)]
    public void LevelsFindTheirSpawnerAndMenusSwitchTheModOff(string scene, string path, bool hides)
    {
        HealthContainer[] enemies = Level(scene, path, 2, 0);
        Frames(5);
        // When hides is true, each outer layer is expected hidden after five frames; the menu
        // scenes expect it left shown.
        Assert.All(enemies, enemy => Assert.Equal(!hides, OuterShown(enemy)));
    }

    [Fact]
    public void ASpawnerThatIsNotSpawningLeavesEnemiesAlone()
    {
        HealthContainer[] enemies = Level("Basement", Basement, 1, 0);
        // Switched off after the mod has seen the scene; the enemy is still expected shown a
        // second later.
        Spawner.IsSpawning = false;
        Frames(20);
        Assert.True(OuterShown(enemies[0]));
    }

    [Fact]
    public void WithoutASpawnerEachPassLogsAndClearsForTheNext()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        SceneManager.LoadScene("Another Level");
        new GameObject("InfinityWaveSpawner", new GameObject("EnemiesSpawner").transform);
        Mod.OnSceneWasLoaded(0, "Another Level");
        Frames(20);
        Console.SetOut(console);
        // Split gives one piece more than there are matches, so more than three pieces means at
        // least three messages.
        Assert.True(log.ToString().Split("InfWaveSpawner is null").Length > 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DeadEnemiesAtNoHealthFallApartWhenSetTo(bool fallApart)
    {
        SkeletonsClass.SkeletonsFallApart.Value = fallApart;
        HealthContainer[] enemies = Level("Basement", Basement, 1, 2);
        // Counted dead by the spawner yet at half health; its parts are expected to stay shown
        // whatever the setting.
        enemies[2].HealthPercent = 0.5f;
        Frames(1);
        Spawner.Kill(enemies[0]);
        Frames(20);
        Assert.All(PartsShown(enemies[1]), shown => Assert.Equal(!fallApart, shown));
        Assert.All(PartsShown(enemies[2]), Assert.True);
    }

    [Fact]
    public void PTogglesTheEffectOnlyWhenItIsNotAlwaysOn()
    {
        SkeletonsClass.SkeletonsAlwaysOn.Value = false;
        HealthContainer[] enemies = Level("Basement", Basement, 1, 0);
        Frames(20);
        Assert.True(OuterShown(enemies[0]));
        Input.KeysDown.Add(KeyCode.P);
        Frames(20);
        Assert.False(OuterShown(enemies[0]));

        SkeletonsClass.SkeletonsAlwaysOn.Value = true;
        // With AlwaysOn set, P is pressed again, and an enemy spawned afterwards is still expected
        // hidden within a second.
        Input.KeysDown.Add(KeyCode.P);
        Frames(20);
        HealthContainer late = Spawner.Spawn();
        Frames(20);
        Assert.False(OuterShown(late));
    }
}
