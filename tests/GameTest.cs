using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using Popo;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the plug-in once as the loader does (MainPlugin on a live object, config under a fresh
/// folder), spawns bodies from the survivors it registered, and destroys them after each test.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static readonly string[] NameTokens = { "POPO_NAME", "POPO2_NAME", "SWOLO_NAME", "SWOLOSSJ_NAME", "SWOLOSSJ2_NAME", "SWOLOSSJ3_NAME", "SWOLOSSJB_NAME" };
    readonly List<GameObject> made = new List<GameObject>();

    static GameTest() => Load(Path.Combine(Path.GetTempPath(), "popo-tests-" + Guid.NewGuid()));

    protected static void Load(string configPath)
    {
        Paths.ConfigPath = configPath;
        new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
    }

    /// <summary>The survivor that the first load registered under this name token.</summary>
    protected static SurvivorDef Survivor(string nameToken) => ContentAddition.survivorDefs.First(s => s.displayNameToken == nameToken);

    protected GameObject Spawn(string nameToken, Vector3 position, TeamIndex team = TeamIndex.Player)
    {
        var body = Made(UnityEngine.Object.Instantiate(Survivor(nameToken).bodyPrefab, position, Quaternion.identity));
        body.GetComponent<TeamComponent>().teamIndex = team;
        return body;
    }

    protected GameObject Made(GameObject gameObject)
    {
        made.Add(gameObject);
        return gameObject;
    }

    protected static EntityStateMachine Machine(GameObject body, string customName) => EntityStateMachine.FindByCustomName(body, customName);

    protected static void Step(double seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++) Engine.Step();
    }

    public void Dispose()
    {
        foreach (var gameObject in made) UnityEngine.Object.Destroy(gameObject);
        EffectManager.played.Clear();
        AkSoundEngine.posted.Clear();
    }
}
