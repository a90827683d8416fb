// Stand-in for the Tamarin Firebase asset (Tamarin.Common, Tamarin.FirebaseX). The Firebase database is a JSON
// tree kept in a file: FLIPCHART_DB names it, else flipchart-db.json in the working directory.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Tamarin.Common
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        // The one in the scene, else a new GameObject holding T.
        public static T Instance => FindObjectsOfType<T>().FirstOrDefault() ?? new GameObject(typeof(T).Name).AddComponent<T>();

        public virtual void Awake()
        {
        }
    }

    public static class Waiter
    {
        // Ends once the condition holds, checked each frame.
        public static async Task Until(Func<bool> condition)
        {
            while (!condition())
                await Task.Yield();
        }
    }
}

namespace Tamarin.Common.Timing
{
    // Nothing in it is used; ConnectionStatusController imports it.
}

namespace Tamarin.FirebaseX
{
    public class FirebaseAPI : Tamarin.Common.Singleton<FirebaseAPI>
    {
        public bool ready;
        public FirebaseDatabase database;

        public override void Awake()
        {
            database = new FirebaseDatabase(Environment.GetEnvironmentVariable("FLIPCHART_DB") ?? "flipchart-db.json");
            ready = true;
        }
    }

    public class FirebaseDatabase
    {
        readonly string file;

        public FirebaseDatabase(string file)
        {
            this.file = file;
        }

        JObject Load() => File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();

        static string[] Keys(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

        // Stores value's JSON at the slash-separated path.
        public Task SetRawAsync(string path, object value)
        {
            JObject root = Load(), node = root;
            var keys = Keys(path);
            foreach (var key in keys.Take(keys.Length - 1))
            {
                if (!(node[key] is JObject child))
                    node[key] = child = new JObject();
                node = child;
            }
            node[keys.Last()] = JToken.FromObject(value);
            File.WriteAllText(file, root.ToString());
            return Task.CompletedTask;
        }

        // The JSON string at the path, or null.
        public Task<string> QueryAsync(string path)
        {
            JToken node = Load();
            foreach (var key in Keys(path))
                node = (node as JObject)?[key];
            return Task.FromResult(node?.ToString(Formatting.None));
        }
    }
}
