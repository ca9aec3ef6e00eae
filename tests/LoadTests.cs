/*
 * Checks what one load of the plug-in registers: the base survivor and its six forms, their
 * catalog entries, stats, skills, the effect prefab and the config files. Most tests read the load
 * that GameTest's static constructor makes, through Survivor, which takes the first match for a
 * token. The last test loads a second time from a folder that already holds an edited config file,
 * and then picks that load's registrations with Last.
 */
using System.IO;
using System.Linq;
using BepInEx;
using DBZUtils;
using Popo;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

/// <summary>What MainPlugin.Awake registers.</summary>
public class LoadTests : GameTest
{
    /// <summary>
    /// The seven survivor defs of the first load, in NameTokens order: base, second form, then the
    /// five Swolo forms.
    /// </summary>
    static SurvivorDef[] FirstLoad => NameTokens.Select(Survivor).ToArray();

    [Fact]
    public void AwakeRegistersTheSurvivorAndItsFormsInTransformationOrder()
    {
        Assert.Equal(new[] { "Mr. Popo", "Mr. Popo (2nd Form)", "Mr. Swolo", "Mr. Swolo (SSJ)", "Mr. Swolo (SSJ2)", "Mr. Swolo (SSJ3)", "Mr. Swolo (SSB)" }, FirstLoad.Select(s => Language.GetString(s.displayNameToken)));
        // Each form sorts a tenth after the one before, so the forms stay in a row after the base
        // at 12.
        Assert.Equal(new[] { 12f, 12.1f, 12.2f, 12.3f, 12.4f, 12.5f, 12.6f }, FirstLoad.Select(s => s.desiredSortPosition));
        // Only the base survivor is listed; every form is hidden.
        Assert.Equal(new[] { false, true, true, true, true, true, true }, FirstLoad.Select(s => s.hidden));
        Assert.Equal("Energy Absorption", Language.GetString("POPO_PASSIVE_NAME"));
        Assert.Contains(typeof(PopoSuccOrb), OrbAPI.orbs);
        Assert.Contains(typeof(GetBlack), ContentAddition.entityStates);
        Assert.All(FirstLoad, s => Assert.NotNull(s.bodyPrefab.GetComponent<PopoSuccBehaviour>()));
    }

    [Fact]
    public void FormsShareOneBodyListOfTheBodiesNamesAndTheFinalFormHasNone()
    {
        var entries = NameTokens.Select(DBZSurvivorCatalog.GetDBZSurvivorDef).ToArray();
        Assert.Equal(FirstLoad.Select(s => s.bodyPrefab.name), entries[0].powerupBodyList);
        // The first six forms hold one shared list instance, not equal copies, so Same is used;
        // the final form has no next body to list.
        Assert.All(entries.Take(6), e => Assert.Same(entries[0].powerupBodyList, e.powerupBodyList));
        Assert.Null(entries[6].powerupBodyList);
        Assert.Equal(new[] { true, true, true, true, true, true, false }, FirstLoad.Select(s => s.bodyPrefab.GetComponent<KiBehaviour>().hasPowerup));
    }

    [Fact]
    public void AFormsStatsAreTheBasesTimesItsMultiplier()
    {
        var basic = Survivor("POPO_NAME").bodyPrefab;
        var ssj = Survivor("SWOLOSSJ_NAME").bodyPrefab;
        var (baseBody, ssjBody) = (basic.GetComponent<CharacterBody>(), ssj.GetComponent<CharacterBody>());
        // The base's values are the reference for the SSJ form below: its crit and max ki of 1
        // show a multiplier of 1.
        Assert.Equal((110f, 33f, 1f, 1f), (baseBody.baseMaxHealth, baseBody.levelMaxHealth, baseBody.baseCrit, basic.GetComponent<KiBehaviour>().maxKiValue));
        // With the SSJ multiplier of 1.4 that its crit and max ki show: 110 × 1.4 = 154, and 33 ×
        // 1.4 = 46.2 on the next line; three decimals absorb float rounding.
        Assert.Equal(154f, ssjBody.baseMaxHealth, 3);
        Assert.Equal(46.2f, ssjBody.levelMaxHealth, 3);
        Assert.Equal(1.4f, ssjBody.baseCrit, 3);
        Assert.Equal(1.4f, ssj.GetComponent<KiBehaviour>().maxKiValue, 3);
        Assert.Equal(typeof(BasePowerupSpawnState), ssj.GetComponent<EntityStateMachine>().initialStateType.stateType);
    }

    [Fact]
    public void AFormHasItsOwnFourSkills()
    {
        var locator = Survivor("SWOLOSSJ_NAME").bodyPrefab.GetComponent<SkillLocator>();
        var skills = new[] { locator.primary, locator.secondary, locator.utility, locator.special }.Select(s => (DBZSkillDef)s.skillDef).ToArray();
        // Slots in order: primary, secondary, utility, special.
        Assert.Equal(new[] { typeof(DBZMeleeSkillState), typeof(FinalDualKamehameha), typeof(BaseKiState), typeof(Kamehameha10XChargeState) }, skills.Select(s => s.activationState.stateType));
        Assert.Equal(new[] { "Fierce Fist", "Final Dual Kamehameha", "DBZ_KICHARGE_NAME", "10X Kamehameha" }, skills.Select(s => Language.GetString(s.skillNameToken)));
        Assert.Equal(new[] { 0f, 0.2f, 0f, 0.55f }, skills.Select(s => s.kiCost));
        Assert.Equal(new[] { "Weapon", "NoMovement", "NoMovement", "NoMovement" }, skills.Select(s => s.activationStateMachineName));
        Assert.True(locator.passiveSkill.enabled);
        Assert.Equal("POPO_PASSIVE_NAME", locator.passiveSkill.skillNameToken);
    }

    [Fact]
    public void TheCatalogEntryIsKeyedByTheNameTokenWithTheConfigsCoefficients()
    {
        var entry = DBZSurvivorCatalog.GetDBZSurvivorDef("POPO_NAME");
        Assert.Equal(DBZSurvivorDef.VFXColor.None, entry.vfxColor);
        // With no config file on the first load, these are the defaults, and the load writes them
        // to the body's .cfg file under the config path.
        Assert.Equal((0.0025f, 0.01f, 0.035f, 0.0035f, 100), (entry.memory.spentKiCoefficient, entry.memory.regularKillCoefficient, entry.memory.bossKillCoefficient, entry.memory.redItemCoefficient, entry.memory.requiredKillsForBonus));
        Assert.Contains("[Powerup: Required Kills For Bonus Gain]", File.ReadAllText(Path.Combine(Paths.ConfigPath, "Mr. PopoBody.cfg")));
    }

    [Fact]
    public void TheGetBlackFlashKeepsItsBurstAndLightOnly()
    {
        var effect = Popo.Prefabs.getBlackEffect;
        // The ghost asset has five particle layers, a light and a ShakeEmitter; the flash keeps
        // only the "Burst" layer and the light.
        Assert.Equal(new[] { "Burst" }, effect.GetComponentsInChildren<ParticleSystemRenderer>(true).Select(r => r.name));
        Assert.Null(effect.GetComponent<ShakeEmitter>());
        Assert.Equal(99999f, effect.GetComponentInChildren<Light>().range);
        Assert.Contains(effect, ContentAddition.effectPrefabs);
    }

    [Fact]
    public void EveryModelAndItsSpawnedBodyCarryThePunchHitbox()
    {
        foreach (var survivor in FirstLoad)
        {
            var punch = survivor.bodyPrefab.GetComponent<ModelLocator>().modelTransform.Find("Punch");
            Assert.Equal(new Vector3(0f, 1.3f, 1f), punch.localPosition);
            Assert.Equal(new Vector3(4.5f, 4.5f, 4.8f), punch.localScale);
        }
        // A spawned body is an Instantiate copy of the prefab, so the hitbox must survive the
        // hierarchy copy as well.
        Assert.NotNull(Spawn("POPO_NAME", Vector3.zero).GetComponent<ModelLocator>().modelTransform.Find("Punch"));
    }

    [Fact]
    public void AFormsEditedConfigFileIsWhatTheNextLoadUses()
    {
        var configPath = Path.Combine(Path.GetTempPath(), "popo-tests-" + System.Guid.NewGuid());
        Directory.CreateDirectory(configPath);
        // The file sets a stat multiplier of 3, unhides the form and changes only the spent-ki
        // coefficient.
        File.WriteAllText(Path.Combine(configPath, "Mr. Swolo (SSJ2)Body.cfg"), "[Powerup: Stat Multiplier]\nMultiplier = 3\n[Hidden Survivor]\nHidden = false\n[Powerup: Ki Spent]\nCoefficient = 0.5\n");
        Load(configPath);
        // Each load registers its survivors again, so Last picks the one from this second load.
        var ssj2 = ContentAddition.survivorDefs.Last(s => s.displayNameToken == "SWOLOSSJ2_NAME");
        // 36 follows from the multiplier of 3 written to the file.
        Assert.Equal(36f, ssj2.bodyPrefab.GetComponent<CharacterBody>().baseDamage, 3);
        Assert.False(ssj2.hidden);
        var memory = DBZSurvivorCatalog.GetDBZSurvivorDef("SWOLOSSJ2_NAME").memory;
        // The edited coefficient is read back, while the modded-tier coefficient that the file
        // leaves out keeps its default.
        Assert.Equal((0.5f, 0.0025f), (memory.spentKiCoefficient, memory.moddedTierItemCoefficient));
        // Settings missing from a file are written into the config files of this folder on load.
        Assert.Contains("[Powerup: Modded Tier Item]", File.ReadAllText(Path.Combine(configPath, "Mr. PopoBody.cfg")));
    }
}
