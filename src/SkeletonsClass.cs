/*
 * Creates the mod's two settings, finds the wave spawner when a scene loads, and starts the
 * EnemyHandler coroutine from the frame loop. OnSceneWasLoaded sets ModCanBeActive,
 * ModStopOverride and the static spawner fields that OnUpdate and HandleEnemies read.
 * EnemyHandler.CorActive is shared state: OnUpdate sets it and the coroutine clears it when it
 * ends, so only one run is in flight.
 */
using System;
using System.Linq;
using MelonLoader;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace SpookyScarySkeletons
{
    public class SkeletonsClass : MelonMod
    {
        public static GameObject ObjWaveSpawner;
        public static InfinityWaveSpawner InfWaveSpawner;
        public bool ModCanBeActive = false;
        public bool ModStopOverride = true;

        public MelonPreferences_Category SkeletonSettings;
        public static MelonPreferences_Entry<bool> SkeletonsFallApart;
        public static MelonPreferences_Entry<bool> SkeletonsAlwaysOn;

        public override void OnApplicationStart()
        {
            SkeletonSettings = MelonPreferences.CreateCategory("SkeletonSettings");
            // Defaults are no falling apart and always on; Save writes any new entries to the
            // preferences file.
            SkeletonsFallApart = SkeletonSettings.CreateEntry("SkeletonsFallApart", false);
            SkeletonsAlwaysOn = SkeletonSettings.CreateEntry("SkeletonsAlwaysOn", true);
            MelonPreferences.Save();
        }

        public override void OnUpdate()
        {
            if (ModCanBeActive && !EnemyHandler.CorActive && !ModStopOverride)
            {
                // Set before starting so the next frame's check fails until HandleEnemies clears
                // it at its end.
                EnemyHandler.CorActive = true;
                MelonCoroutines.Start(EnemyHandler.HandleEnemies());
            }

            // P only works when SkeletonsAlwaysOn is false; since each scene load then sets
            // ModStopOverride to true, P must be pressed once per scene to start the coroutine.
            if (Input.GetKeyDown(KeyCode.P) && !SkeletonsAlwaysOn.Value)
            {
                ModStopOverride = !ModStopOverride;
            }
        }

        public override void OnSceneWasLoaded(int BuildIndex, string SceneName)
        {
            if (SceneName.Contains("Start") || SceneName == "MainMenu2021")
            {
                ModCanBeActive = false;
                return;
            }

            // Every scene past this point ends with ModCanBeActive true, because each branch below
            // sets it.
            ModCanBeActive = false;

            if (SkeletonsAlwaysOn.Value)
            {
                ModStopOverride = false;
            }
            else
            {
                ModStopOverride = true;
            }

            if (SceneName == "EnemyTesting AUGUST")
            {
                ObjWaveSpawner = GameObject.Find("[SCENE]/Environment/Interactive/InfinityWaveSpawner");
                ModCanBeActive = true;
            }
            else if (SceneName == "Basement")
            {
                ObjWaveSpawner = GameObject.Find("[SCENE SETUP]/Geometry/EnemiesSpawner/InfinityWaveSpawner");
                ModCanBeActive = true;
            }
            else if (SceneName == "Kowloon 2")
            {
                ObjWaveSpawner = GameObject.Find("KOWLOON 2/EnemiesSpawner/InfinityWaveSpawner");
                ModCanBeActive = true;
            }
            else if (SceneName == "RoofTop Level")
            {
                ObjWaveSpawner = GameObject.Find("EnemiesSpawner (1)/InfinityWaveSpawner");
                ModCanBeActive = true;
            }
            else
            {
                // Any other scene is assumed to have the spawner at this default path; if it is
                // missing, InfWaveSpawner is set to null.
                ObjWaveSpawner = GameObject.Find("EnemiesSpawner/InfinityWaveSpawner");
                ModCanBeActive = true;
            }

            // A null spawner still lets OnUpdate start the coroutine; HandleEnemies logs an error
            // and clears CorActive after 0.15 s, so it retries at that rate.
            InfWaveSpawner = ObjWaveSpawner?.GetComponent<InfinityWaveSpawner>();
        }
    }
}
