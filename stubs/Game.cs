// Stand-in for the game's own classes that the mod reads: its enemies and the wave spawner.
using System.Collections.Generic;
using UnityEngine;

public class HealthContainer : MonoBehaviour
{
    public float HealthPercent = 1;
}

public class InfinityWaveSpawner : MonoBehaviour
{
    public bool IsSpawning;
    private List<HealthContainer> _aliveEnemies = new List<HealthContainer>();
    private List<HealthContainer> _deadEnemies = new List<HealthContainer>();

    // Builds an enemy as the mod reads it: the outer layer at root child 1, then child 6, and body
    // parts under root child 0, then child 1.
    public HealthContainer Spawn()
    {
        Transform root = new GameObject("Enemy").transform;
        AddChildren(root, 2);
        AddChildren(root.GetChild(0), 2);
        AddChildren(root.GetChild(0).GetChild(0), 1);
        AddChildren(root.GetChild(0).GetChild(1), 14);
        AddChildren(root.GetChild(1), 7);
        HealthContainer health = root.GetChild(0).GetChild(0).GetChild(0).gameObject.AddComponent<HealthContainer>();
        _aliveEnemies.Add(health);
        return health;
    }

    public void Kill(HealthContainer enemy)
    {
        enemy.HealthPercent = 0;
        _aliveEnemies.Remove(enemy);
        _deadEnemies.Add(enemy);
    }

    static void AddChildren(Transform parent, int count)
    {
        for (int i = 0; i < count; i++)
        {
            new GameObject(parent.gameObject.name + i, parent);
        }
    }
}
