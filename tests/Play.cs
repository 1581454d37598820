/*
 * Gives each scene test a fresh start. On the first Launch it snapshots every static field in the
 * game's assembly that is neither const nor readonly. Every Launch puts those values back, can
 * wipe PlayerPrefs, seeds Random, sends console output to a new log and loads the scene. Tests
 * then drive the scene with command lines and read its UI, and they place players directly to
 * stage collisions. Parallel runs are turned off because all tests share these statics. Dispose
 * fails any test in which the engine recorded an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the example's scene as a new process would, and drives it with the example's commands.
/// </summary>
public abstract class Play : IDisposable
{
    /// <summary>
    /// Console output since the latest Launch; tests search it for messages.
    /// </summary>
    protected StringWriter log;
    /// <summary>
    /// Filled once per process, so every later Launch resets to the same values.
    /// </summary>
    static Dictionary<FieldInfo, object> startValues;

    protected static GameManager Game { get { return GameManager.instance; } }
    protected static Player Me { get { return GameManager.instance.myPlayer; } }

    protected void Launch(bool keepProgress = false, bool press = false, bool firstFrame = true)
    {
        Engine.Reset();
        if (startValues == null)
        {
            startValues = new Dictionary<FieldInfo, object>();
            // Open generic type definitions are skipped because their static fields can't be read
            // or set.
            foreach (Type type in typeof(GameManager).Assembly.GetTypes())
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsLiteral && !field.IsInitOnly && !type.IsGenericTypeDefinition) startValues[field] = field.GetValue(null);
        }
        // Puts back the captured reference, so an object changed in place keeps its changes.
        foreach (KeyValuePair<FieldInfo, object> start in startValues) start.Key.SetValue(null, start.Value);
        if (!keepProgress)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        // A fixed seed makes each launch draw the same random sequence.
        UnityEngine.Random.InitState(7);
        Console.SetOut(log = new StringWriter());
        Scene.Load(press);
        // With firstFrame false the scene is loaded but no frame has run yet.
        if (firstFrame) Engine.Frame();
    }

    protected string Do(params string[] lines)
    {
        StringWriter output = new StringWriter();
        // Lines run in order into one writer, so the result is all their output joined, kept apart
        // from log.
        foreach (string line in lines) Program.Execute(line, output);
        return output.ToString();
    }

    protected static T Find<T>(string name) { return Scene.Find<T>(name); }

    protected static string Text(string name) { return Scene.Find<UnityEngine.UI.Text>(name).text; }

    protected static bool Shown(string name) { return Scene.Find(name).activeInHierarchy; }

    protected static Player Rival(int index = 0)
    {
        // The index counts only players that are not the local player and are deadable, in
        // allPlayers order.
        return Game.allPlayers.FindAll(p => !p.IsPlayer() && p.IsDeadable())[index];
    }

    protected static void Put(Player player, Vector2 at)
    {
        player.headTransform.position = at;
        player.Position = at;
        player.mainRigidbody.velocity = Vector2.zero;
    }

    /// <summary>Puts the victim's head on the killer's ball, its own ball away from the killer.</summary>
    protected static void Place(Player victim, Player killer)
    {
        Vector2 at = killer.GetTrailPosition();
        Put(victim, at);
        // The victim's ball goes 3 units beyond the killer's ball, away from the killer: killer at
        // (0,0) with its ball at (4,0) puts it at (7,0).
        victim.trailRigidbody.transform.position = at + (at - killer.Position).normalized * 3;
    }

    protected static void Hit(Player victim, Player killer)
    {
        Place(victim, killer);
        Engine.Frame();
    }

    protected void StartAndProtectionOver()
    {
        Do("click GameManager StartGame false");
        // Runs 5.1 seconds of game time after the start click.
        Engine.Run(5.1f);
    }

    public void Dispose()
    {
        Assert.Empty(Engine.errors);
    }
}
