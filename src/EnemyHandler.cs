using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelonLoader;
using System.Reflection;

namespace SpookyScarySkeletons
{
    /// <summary>
    /// Holds the coroutine that hides the outer layer of live enemies and, optionally, strips parts
    /// from dead ones.
    /// </summary>
    public class EnemyHandler : MonoBehaviour
    {
        /// <summary>
        /// Set by OnUpdate before starting HandleEnemies and cleared on every exit path; if left
        /// true, no further pass would ever start.
        /// </summary>
        public static bool CorActive = false;

        public static IEnumerator HandleEnemies()
        {
            // Makes sure the InfWaveSpawner isn't null
            if (SkeletonsClass.InfWaveSpawner == null)
            {
                // If it is then we want to continuously wait until the wave spawner isn't null since we don't want to keep trying to grab live enemies when the spawner isn't running
                MelonLogger.Error("InfWaveSpawner is null");
                // The wait throttles retries, since OnUpdate starts a new pass as soon as this
                // flag clears.
                yield return new WaitForSeconds(0.15f);
                CorActive = false;
                yield break;
            }

            // Makes sure the wave spawner is spawning
            if (!SkeletonsClass.InfWaveSpawner.IsSpawning)
            {
                yield return new WaitForSeconds(0.15f);
                CorActive = false;
                yield break;
            }

            // Sets up for reflection stuff
            // This is used to access a private field and use it within a foreach loop as it requires to be of a certain type for the foreach loop
            Type InfWaveSpawnerType = typeof(InfinityWaveSpawner);

            // Read through reflection because the field is private; if it is renamed, GetField
            // returns null and the next line throws.
            FieldInfo AliveEnemies = InfWaveSpawnerType.GetField("_aliveEnemies", BindingFlags.NonPublic | BindingFlags.Instance);
            List<HealthContainer> AliveEnemiesHCL = (List<HealthContainer>)AliveEnemies.GetValue(SkeletonsClass.InfWaveSpawner);
            MelonLogger.Msg("Looping through {0} instances", AliveEnemiesHCL.Count);
            foreach (HealthContainer HC in AliveEnemiesHCL)
            {
                MelonLogger.Msg("Looped");
                // Makes setting up easier so I'm not going to set up the paths in a single line
                GameObject Enemy = HC.transform.parent.parent.parent.gameObject;
                // Fixed child indexes: a different enemy hierarchy throws or hides the wrong
                // object.
                GameObject OuterLayer = Enemy.transform.GetChild(1).GetChild(6).gameObject;

                OuterLayer.SetActive(false);
            }
            MelonLogger.Msg("Finished looping\n");

            // Checks if the skeletons are set to fall apart
            if (!SkeletonsClass.SkeletonsFallApart.Value)
            {
                yield return new WaitForSeconds(0.5f);
                CorActive = false;
                yield break;
            }

            // Sets up for reflection stuff
            FieldInfo DeadEnemies = InfWaveSpawnerType.GetField("_deadEnemies", BindingFlags.NonPublic | BindingFlags.Instance);
            List<HealthContainer> DeadEnemiesHCL = (List<HealthContainer>)DeadEnemies.GetValue(SkeletonsClass.InfWaveSpawner);
            foreach (HealthContainer HC in DeadEnemiesHCL.ToList())
            {
                // Makes setting up easier so I'm not going to set up the paths in a single line
                GameObject Enemy = HC.transform.parent.parent.parent.gameObject;
                GameObject BodyParts = Enemy.transform.GetChild(0).GetChild(1).gameObject;

                // Dead list entries are still checked, and only those at zero health or below lose
                // these three parts.
                if (HC.HealthPercent <= 0)
                {
                    BodyParts.transform.GetChild(0).gameObject.SetActive(false);
                    BodyParts.transform.GetChild(10).gameObject.SetActive(false);
                    BodyParts.transform.GetChild(13).gameObject.SetActive(false);
                }

                // Waiting 0.1 seconds per dead enemy gives the one-by-one falling apart; ten dead
                // enemies take about one second plus the final 0.55.
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.55f);
            CorActive = false;
            yield break;
        }
    }
}
