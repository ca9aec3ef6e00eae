// Does the plug-in loader's part: adds MainPlugin to a live object so that its Awake runs, with the
// config folder under the working directory, then prints the character select list.
using System;
using System.IO;
using BepInEx;
using RoR2;
using UnityEngine;

Paths.ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "config");
new GameObject("BepInEx_Manager").AddComponent<Popo.MainPlugin>();

foreach (var survivor in SurvivorCatalog.orderedSurvivorDefs)
{
    Console.WriteLine($"{Language.GetString(survivor.displayNameToken),-20} sort {survivor.desiredSortPosition,-5} {(survivor.hidden ? "hidden" : "visible")}");
}
