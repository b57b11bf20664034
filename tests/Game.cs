// Runs the host in this process on a fresh save folder, as a new player's first start would,
// and reads the result from the scene's components.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Learning;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Game
    {
        public string Data { get; }

        // The runner holds pool threads while a test runs; Task.Delay's timers need a free one to fire on time.
        static Game() => System.Threading.ThreadPool.SetMinThreads(8, 8);

        /// <summary>Starts SCENE on a new save folder, or on the given one (a later run).</summary>
        public Game(string scene, string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "games-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = Data;
            DeviceState.Reset();
            Time.timeScale = 1f;
            Accessories.isGoingToShopDirectly = false;
            StoreStandIn.AnswerPaid = false;
            PlayerLoop.Install(); // a new app: an earlier test's pending async continuations never run
            foreach (var f in typeof(InputController).GetFields(BindingFlags.Static | BindingFlags.Public))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
            Run(() => Host.Shell.Start(scene));
        }

        /// <summary>Runs host commands; returns what they printed.</summary>
        public string Do(params string[] commands) => Run(() => { foreach (var c in commands) Host.Shell.Execute(c); });

        private static string Run(Action action)
        {
            var old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        public GameObject Find(string path) => Host.Shell.Find(path);
        public T Get<T>(string path) => Find(path).GetComponent<T>();
        public T Field<T>(object target, string member) => (T)Host.Build.Get(target, member);
        public static T The<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).Single();
    }
}
