// Does the host's part: that of the mod loader and the game.
using System;
using System.Linq;
using MelonLoader;
using SpookyScarySkeletons;
using UnityEngine;
using UnityEngine.SceneManagement;

// Arguments are the scene name, the slash-separated spawner path, the counts of alive and dead
// enemies, then frame numbers at which P is pressed.
SceneManager.LoadScene(args[0]);
Transform parent = null;
foreach (string name in args[1].Split('/'))
{
    parent = new GameObject(name, parent).transform;
}
InfinityWaveSpawner spawner = parent.gameObject.AddComponent<InfinityWaveSpawner>();
spawner.IsSpawning = true;
int alive = int.Parse(args[2]);
// With counts 2 and 1, three enemies spawn and the loop below kills only the last, so its
// HealthPercent is 0.
HealthContainer[] enemies = Enumerable.Range(0, alive + int.Parse(args[3])).Select(i => spawner.Spawn()).ToArray();
foreach (HealthContainer dead in enemies.Skip(alive))
{
    spawner.Kill(dead);
}

SkeletonsClass mod = new SkeletonsClass();
mod.OnApplicationStart();
mod.OnSceneWasLoaded(0, args[0]);
for (int frame = 1; frame <= 100; frame++)
{
    // Frame numbers match as text: argument "7" holds P down in frame 7 only, as Clear drops it
    // after.
    if (args.Skip(4).Contains(frame.ToString()))
    {
        Input.KeysDown.Add(KeyCode.P);
    }
    mod.OnUpdate();
    Input.KeysDown.Clear();
    // A hundred frames of 0.05 seconds give coroutines five seconds.
    MelonCoroutines.Advance(0.05f);
}

foreach (HealthContainer enemy in enemies)
{
    Transform root = enemy.transform.parent.parent.parent;
    Transform body = root.GetChild(0).GetChild(1);
    string[] parts = new[] { 0, 10, 13 }.Select(i => Shown(body.GetChild(i))).ToArray();
    Console.WriteLine($"health {enemy.HealthPercent}: outer layer {Shown(root.GetChild(1).GetChild(6))}, parts 0, 10, 13 {string.Join(" ", parts)}");
}

static string Shown(Transform part) => part.gameObject.activeSelf ? "shown" : "hidden";
