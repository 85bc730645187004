// Stand-in for the MelonLoader mod loader: the members that the mod calls, and the frame step
// by which the host runs its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnApplicationStart() { }

        public virtual void OnUpdate() { }

        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
    }

    public static class MelonLogger
    {
        /// <summary>
        /// Msg prints only the formatted text, without the time and mod name prefix that
        /// MelonLogger adds to each console line.
        /// </summary>
        public static void Msg(string format, params object[] args) => Console.WriteLine(format, args);

        public static void Error(string message) => Console.WriteLine(message);
    }

    public static class MelonPreferences
    {
        static readonly string FilePath = Path.Combine("UserData", "MelonPreferences.cfg");
        static readonly Dictionary<string, MelonPreferences_Category> Categories = new Dictionary<string, MelonPreferences_Category>();

        public static MelonPreferences_Category CreateCategory(string identifier)
        {
            return Categories.TryGetValue(identifier, out MelonPreferences_Category category)
                ? category : Categories[identifier] = new MelonPreferences_Category(identifier);
        }

        // Writes "[Category]", then "Identifier = value" for each of its entries.
        public static void Save()
        {
            Directory.CreateDirectory("UserData");
            File.WriteAllLines(FilePath, Categories.Values.SelectMany(category => category.Values
                .Select(entry => entry.Key + " = " + entry.Value()).Prepend("[" + category.Identifier + "]")));
        }

        internal static string Saved(string category, string identifier)
        {
            string section = null, value = null;
            foreach (string line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
            {
                string[] pair = (line.StartsWith("[") ? section = line.Trim('[', ']') : line).Split('=');
                value = section == category && pair.Length == 2 && pair[0].Trim() == identifier ? pair[1].Trim() : value;
            }
            return value;
        }
    }

    public class MelonPreferences_Category
    {
        internal readonly string Identifier;
        internal readonly Dictionary<string, Func<object>> Values = new Dictionary<string, Func<object>>();

        internal MelonPreferences_Category(string identifier) => Identifier = identifier;

        // Takes the value saved in the file where it has one.
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value)
        {
            string saved = MelonPreferences.Saved(Identifier, identifier);
            MelonPreferences_Entry<T> entry = new MelonPreferences_Entry<T>
            {
                Value = saved == null ? default_value : (T)Convert.ChangeType(saved, typeof(T))
            };
            Values[identifier] = () => entry.Value;
            return entry;
        }
    }

    public class MelonPreferences_Entry<T>
    {
        public T Value { get; set; }
    }

    public static class MelonCoroutines
    {
        static readonly Dictionary<IEnumerator, float> SecondsLeft = new Dictionary<IEnumerator, float>();

        public static void Start(IEnumerator routine) => SecondsLeft[routine] = 0;

        // Called by the host once a frame with that frame's seconds.
        public static void Advance(float seconds)
        {
            foreach (IEnumerator routine in SecondsLeft.Keys.ToList())
            {
                if ((SecondsLeft[routine] -= seconds) > 0)
                {
                    continue;
                }
                if (routine.MoveNext())
                {
                    // Only WaitForSeconds delays a routine in this stub; any other yielded value,
                    // WaitForEndOfFrame or a nested routine included, resumes it at the next
                    // Advance.
                    SecondsLeft[routine] = (routine.Current as WaitForSeconds)?.Seconds ?? 0;
                }
                else
                {
                    SecondsLeft.Remove(routine);
                }
            }
        }
    }
}
