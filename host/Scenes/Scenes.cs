// The scene registry in build order. Each scene's builder lives in its own file beside this one.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] Names = { "Splash", "Main", "BuildingScene", "MiniGame", "Temple", "Memory", "Sliding", "Samples" };
        private static readonly Dictionary<string, object> assets = new Dictionary<string, object>();

        public static void Register()
        {
            foreach (var name in Names)
            {
                var builder = typeof(Scenes).GetMethod("Build" + name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                SceneManager.Register(name, () =>
                {
                    try { builder.Invoke(null, null); }
                    catch (System.Reflection.TargetInvocationException e) { throw e.InnerException ?? e; }
                });
            }
        }

        /// <summary>Names an asset so that `menu` can reach it.</summary>
        public static T Named<T>(string name, T asset) { assets[name] = asset; return asset; }
        public static object Asset(string name) => assets.TryGetValue(name, out var a) ? a : null;
    }
}
