/*
 * Base class for the scene tests. Each test instance gets its own temp data folder, and Start
 * resets the engine and the Global and AdManager singletons before building a Player on that
 * folder. Run sends commands and joins their output, and Dispose resets again and deletes the
 * folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The tests share static engine state, so parallel runs are turned off and every test class
    /// sits in one serial collection.
    /// </summary>
    [CollectionDefinition("serial")]
    public class SerialCollection { }

    // Each test gets its own data folder and fresh statics, then drives a game through the player's commands.
    [Collection("serial")]
    public abstract class GameTest : IDisposable
    {
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        protected Player.Player P;

        protected Player.Player Start(string game)
        {
            Engine.Reset();
            foreach (var type in new[] { typeof(Global), typeof(AdManager) })
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    // Only static fields typed as the class itself are set to null.
                    if (field.FieldType == type) field.SetValue(null, null);
                }
            }
            Utility.myEscapeCallbacks.Clear();
            return P = new Player.Player(game, Data);
        }

        protected string Run(params string[] commands)
        {
            var output = new StringBuilder();
            foreach (var command in commands) output.Append(P.Run(command));
            return output.ToString();
        }

        protected string Label(string name)
        {
            return P.Find(name).GetComponent<UnityEngine.UI.Text>().text;
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
        }
    }
}
