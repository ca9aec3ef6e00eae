/*
 * Builds one base survivor and six stronger powerup forms for the game when the plugin loads, then
 * installs the hooks. Awake loads assets and prefabs, registers entity states and language text,
 * creates the base body, and creates each powerup form with a stat multiplier that rises from 1.1
 * to 2. Each body is loaded from the asset bundle, set up through DBZSurvivors, given stats, a
 * config and a DBZSurvivorDef of config-bound powerup coefficients, and registered in
 * DBZSurvivorCatalog under its name token. Skills are attached by the Add* helpers. Each helper
 * builds a DBZSkillDef, a GenericSkill and a one-variant SkillFamily, and registers them with
 * R2API. All forms share the static powerupBodyList, except the SSB form, which clears its own
 * reference.
 */
using BepInEx;
using EntityStates;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;
using DBZUtils;
using BepInEx.Configuration;

namespace Popo
{
    /// <summary>
    /// Both dependencies are hard, so the plugin does not load without them. EveryoneMustHaveMod
    /// with same-version strictness makes multiplayer peers match the plugin exactly.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.Garterio.DBZUtils", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    public class MainPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// The three BepInPlugin arguments identify the plugin to the loader. MODUID is the GUID
        /// that BepInEx uses to tell plugins apart.
        /// </summary>
        public const string MODUID = "com.GarterioMrPopo";
        public const string MODNAME = "MrPopo";
        public const string VERSION = "1.0.3";

        /// <summary>
        /// Each display name doubles as a body name: the creators append "Body" to it. Each *KEY is
        /// the prefix for that body's language tokens.
        /// </summary>
        public const string SURVIVORNAME = "Mr. Popo";
        public const string SURVIVORNAMEKEY = "POPO";

        /// <summary>
        /// The powerup creator matches its survivorName argument against these name constants in
        /// its switch. Renaming one without its case leaves that form without skills.
        /// </summary>
        public const string SURVIVOR2NAME = "Mr. Popo (2nd Form)";
        public const string SURVIVOR2NAMEKEY = "POPO2";

        public const string SWOLESURVIVORNAME = "Mr. Swolo";
        public const string SWOLESURVIVORNAMEKEY = "SWOLO";

        public const string SWOLESURVIVORNAME1 = "Mr. Swolo (SSJ)";
        public const string SWOLESURVIVORNAMEKEY1 = "SWOLOSSJ";

        public const string SWOLESURVIVORNAME2 = "Mr. Swolo (SSJ2)";
        public const string SWOLESURVIVORNAMEKEY2 = "SWOLOSSJ2";

        public const string SWOLESURVIVORNAME3 = "Mr. Swolo (SSJ3)";
        public const string SWOLESURVIVORNAMEKEY3 = "SWOLOSSJ3";

        public const string SWOLESURVIVORNAMEB = "Mr. Swolo (SSB)";
        public const string SWOLESURVIVORNAMEKEYB = "SWOLOSSJB";

        /// <summary>
        /// The entries are exactly the display names plus "Body", matching the names the creators
        /// give each body. A change to a name constant must be mirrored here by hand. This one list
        /// instance is handed to every DBZSurvivorDef, so all forms share it by reference.
        /// </summary>
        static List<string> powerupBodyList = new List<string>() { "Mr. PopoBody", "Mr. Popo (2nd Form)Body", "Mr. SwoloBody", "Mr. Swolo (SSJ)Body", "Mr. Swolo (SSJ2)Body", "Mr. Swolo (SSJ3)Body", "Mr. Swolo (SSB)Body"};

        /// <summary>
        /// The order matters. Assets must load before any LoadAsset call on MainAssetBundle, and
        /// states and text are registered before the survivors' skill defs reference them. The base
        /// body is built before the forms, and hooks are installed last.
        /// </summary>
        void Awake()
        {
            Assets.PopulateAssets();

            Prefabs.CreatePrefabs();

            RegisterStates();

            CreateBaseSurvivor();

            // The last argument is only the default stat multiplier. A value already stored in
            // that body's config under "Powerup: Stat Multiplier" takes its place.
            CreatePowerupSurvivor("popo2nd", SURVIVOR2NAME, SURVIVOR2NAMEKEY, 1.1f);


            // The Swolo forms step the default multiplier by 0.2: 1.2, 1.4, 1.6, 1.8, and 2 for
            // SSB.
            CreatePowerupSurvivor("swolo", SWOLESURVIVORNAME, SWOLESURVIVORNAMEKEY, 1.2f);

            CreatePowerupSurvivor("swoloSSJ", SWOLESURVIVORNAME1, SWOLESURVIVORNAMEKEY1, 1.4f);

            CreatePowerupSurvivor("swoloSSJ2", SWOLESURVIVORNAME2, SWOLESURVIVORNAMEKEY2, 1.6f);

            CreatePowerupSurvivor("swoloSSJ3", SWOLESURVIVORNAME3, SWOLESURVIVORNAMEKEY3, 1.8f);

            CreatePowerupSurvivor("swoloSSB", SWOLESURVIVORNAMEB, SWOLESURVIVORNAMEKEYB, 2f);

            Hook.Hooks();
        }

        /// <summary>
        /// Adds a hitbox named "Punch" under the given prefab root, sized 4.5 by 4.5 by 4.8. Both
        /// survivor creators call it once per body prefab.
        /// </summary>
        private static void AddHitBoxes(Transform parent)
        {
            var hitbox = Utils.CreateHitbox("Punch", parent, new Vector3(4.5f, 4.5f, 4.8f));
            // Lifts the box 1.3 units above the root and moves it 1 unit forward, so it sits in
            // front of the body rather than centred on its feet.
            hitbox.transform.localPosition = new Vector3(0f, 1.3f, 1f);
        }

        /// <summary>
        /// Registers entity state types through ContentAddition, plus the orb type and the
        /// passive's language text. The discarded out values only report whether each addition
        /// succeeded.
        /// </summary>
        private void RegisterStates()
        {
            ContentAddition.AddEntityState<DashState1h>(out _);
            ContentAddition.AddEntityState<FireDashKamehameha>(out _);
            ContentAddition.AddEntityState<ChargeDashKamehameha>(out _);
            ContentAddition.AddEntityState<GetBlack>(out _);
            ContentAddition.AddEntityState<DashState2h>(out _);
            ContentAddition.AddEntityState<DashDealKamehamehaFireState>(out _);
            ContentAddition.AddEntityState<KiBlast>(out _);
            ContentAddition.AddEntityState<RayBlast>(out _);
            ContentAddition.AddEntityState<FinalDualKamehameha>(out _);
            ContentAddition.AddEntityState<BeastKamehameha>(out _);

            // Adds PopoSuccOrb to R2API's orb registration so the orb type is known to the game's
            // orb system.
            OrbAPI.AddOrb(typeof(PopoSuccOrb));

            // Every body's passive points at these two tokens through AddPassive, so this text is
            // shared by all seven forms.
            LanguageAPI.Add("POPO_PASSIVE_NAME", "Energy Absorption");
            LanguageAPI.Add("POPO_PASSIVE_DESCRIPTION", "Absorb a nearby projectile every <style=cIsUtility>1s</style> <style=cStack>(*Level)</style> and gain <color=#41D2EF>+5 Ki</color>.");
        }

        /// <summary>
        /// Creates the unpowered form. Unlike the powerup forms, it uses fixed stats with no
        /// multiplier, keeps the initial state given by the setup, and has no hidden-survivor
        /// setting.
        /// </summary>
        internal static void CreateBaseSurvivor()
        {
            GameObject bodyPrefab = Assets.MainAssetBundle.LoadAsset<GameObject>("popo");
            SurvivorDef survivorDef = null;
            // SetupNewDBZSurvivor returns the body component and fills survivorDef through the ref
            // parameter. That survivorDef is used later for colour and sort position.
            CharacterBody bodyComponent = DBZSurvivors.SetupNewDBZSurvivor(bodyPrefab, SURVIVORNAME, ref survivorDef);

            // Both creators attach this component to every body they build.
            bodyComponent.gameObject.AddComponent<PopoSuccBehaviour>();

            // The name must equal "Mr. PopoBody" in powerupBodyList.
            bodyComponent.name = "Mr. PopoBody";
            bodyComponent.baseNameToken = "POPO_NAME";
            bodyComponent.subtitleNameToken = "POPO_SUBTITLE";
            // This assigns the flags rather than OR-ing them, so any flags set during setup are
            // replaced by ImmuneToExecutes alone.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyComponent.rootMotionInMainState = false;
            bodyComponent.mainRootSpeed = 0;
            bodyComponent.baseMaxHealth = 110f;
            bodyComponent.levelMaxHealth = 33f;
            bodyComponent.baseRegen = 1.5f;
            bodyComponent.levelRegen = 0.2f;
            bodyComponent.baseMaxShield = 0f;
            bodyComponent.levelMaxShield = 0f;
            bodyComponent.baseMoveSpeed = 7f;
            bodyComponent.levelMoveSpeed = 0f;
            bodyComponent.baseAcceleration = 110f;
            bodyComponent.baseJumpPower = 15;
            bodyComponent.levelJumpPower = 0f;
            bodyComponent.baseDamage = 12f;
            bodyComponent.levelDamage = 2.4f;
            bodyComponent.baseAttackSpeed = 1f;
            bodyComponent.levelAttackSpeed = 0f;
            bodyComponent.baseCrit = 1f;
            bodyComponent.levelCrit = 0f;
            bodyComponent.baseArmor = 20f;
            bodyComponent.levelArmor = 0f;
            bodyComponent.baseJumpCount = 2;
            bodyComponent.sprintingSpeedMultiplier = 1.45f;
            bodyComponent.wasLucky = false;
            bodyComponent.hideCrosshair = false;
            bodyComponent.hullClassification = HullClassification.Human;
            bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("popo").texture;
            bodyComponent.isChampion = false;
            bodyComponent.currentVehicle = null;
            bodyComponent.skinIndex = 0U;
            // The colour is RGB 46, 40, 46 out of 255, about 0.18, 0.16, 0.18. It is later copied
            // into the SurvivorDef's primaryColor.
            bodyComponent.bodyColor = new Color(46 / 255f, 40 / 255f, 46 / 255f);

            bodyComponent.aimOriginTransform.localPosition = new Vector3(0, 1f, 0);

            // Lowers the model 0.97 units relative to the body root. Each powerup form sets its
            // own offset to suit its model.
            bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -0.97f, 0f);

            // The binds that follow read from and write to this config object.
            ConfigFile config = Utils.CreateConfig(bodyComponent);

            // Marks this form as able to power up. The SSB form is the only one that turns this
            // off.
            bodyComponent.GetComponent<KiBehaviour>().hasPowerup = true;
            var dbzSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            // The base form uses no VFX tint. The Swolo forms set Gold, or Blue for SSB.
            dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.None;

            dbzSurvivorDef.config = config;
            dbzSurvivorDef.powerupBodyList = powerupBodyList;
            // Each value comes from a BepInEx Bind. It returns the stored value when the key
            // already exists in the file, otherwise the default, which it also writes. Because
            // .Value is read once here, later edits to the file do not reach this memory until the
            // next load.
            dbzSurvivorDef.memory = new DBZSurvivorDef.PowerupMemory
            {
                spentKiCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Ki Spent", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,

                baseKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Kill", "Coefficient"), 1f, new ConfigDescription("FinalValue = xKillCoeff * baseKillCoefficient * powerupCount")).Value,
                regularKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Regular Enemy Kill", "Coefficient"), 0.01f, new ConfigDescription("")).Value,
                eliteKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Elite Kill", "Coefficient"), 0.02f, new ConfigDescription("")).Value,
                bossKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Kill", "Coefficient"), 0.035f, new ConfigDescription("")).Value,

                baseItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Item", "Coefficient"), 1f, new ConfigDescription("FinalValue = xItemCoeff * baseItemCoefficient * powerupCount")).Value,
                whiteItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: White Item", "Coefficient"), 0.001f, new ConfigDescription("")).Value,
                greenItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Green Item", "Coefficient"), 0.002f, new ConfigDescription("")).Value,
                bossItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Item", "Coefficient"), 0.003f, new ConfigDescription("")).Value,
                redItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Red Item", "Coefficient"), 0.0035f, new ConfigDescription("")).Value,
                lunarItemMaxCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Lunar Item Max Coefficient", "Coefficient"), 0.004f, new ConfigDescription("Random chance between 0 and this value.")).Value,
                moddedTierItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Modded Tier Item", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,

                baseDamageDealtCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Dealt", "Coefficient"), 0.0000005f, new ConfigDescription("FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.")).Value,
                baseDamageTakenCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Taken", "Coefficient"), 0.000005f, new ConfigDescription("FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount")).Value,

                requiredKillsForBonus = config.Bind<int>(new ConfigDefinition("Powerup: Required Kills For Bonus Gain", "Kills"), 100, new ConfigDescription("")).Value,
                bonusBasedOnRequiredKills = config.Bind<float>(new ConfigDefinition("Powerup: Bonus Based On Required Kills", "Bonus"), 0.0025f, new ConfigDescription("FinalValue = bonusBasedOnRequiredKills * powerupCount")).Value
            };
            // The catalog is keyed by baseNameToken, "POPO_NAME" here, so the token has to be
            // assigned before this call.
            DBZSurvivorCatalog.AddDBZSurvivorDef(bodyComponent.baseNameToken, dbzSurvivorDef);

            var stateMachine = bodyComponent.GetComponent<EntityStateMachine>();
            // Only the main state is replaced. Powerup forms additionally override the initial
            // state with a spawn state.
            stateMachine.mainStateType = new SerializableEntityStateType(typeof(DBZCharacterMain));

            // The description is four identical cSub blocks, each containing "< ! >", joined by
            // Environment.NewLine.
            string description = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > ";
            string fantasyOutro = "..and so he left.";
            string fantasyFail = "..and so he vanished.";

            // The key matches baseNameToken and subtitleNameToken set above, so the body's name
            // and empty subtitle resolve through these entries.
            LanguageAPI.Add("POPO_NAME", SURVIVORNAME);
            LanguageAPI.Add("POPO_DESCRIPTION", description);
            LanguageAPI.Add("POPO_SUBTITLE", "");
            LanguageAPI.Add("POPO_OUTRO", fantasyOutro);
            LanguageAPI.Add("POPO_FAIL", fantasyFail);

            survivorDef.primaryColor = bodyComponent.bodyColor;
            // The forms use 12.1 to 12.6, so in sort order they follow this base entry in the
            // order they were created.
            survivorDef.desiredSortPosition = 12f;

            // The secondary must be added before AddKiBlastSwitch. That helper reads
            // skillLocator.secondary's first variant and would find no secondary otherwise.
            SkillLocator skillLocator = bodyComponent.gameObject.GetComponent<SkillLocator>();
            AddPassive(skillLocator);
            AddPrimary(skillLocator);
            // Token keys are the prefix plus suffix, here "POPO_M2_NAME" and
            // "POPO_M2_DESCRIPTION".
            AddSecondary(SURVIVORNAMEKEY, skillLocator, "_M2_NAME", "Dash One-Handed Kamehameha", "_M2_DESCRIPTION", "<style=cIsUtility>Evade</style> backwards twice then charge up a powerful single-handed Kamehameha for <style=cIsDamage>90% damage</style>.", new SerializableEntityStateType(typeof(DashState1h)));
            AddKiBlastSwitch(skillLocator);
            AddUtility(skillLocator);
            // The special's icon falls back to the "special" default sprite.
            AddSpecial(SURVIVORNAMEKEY, skillLocator, "_SPEC_NAME", "Kamehameha", "_SPEC_DESCRIPTION", "Charge up a powerful single-handed Kamehameha for <style=cIsDamage>120% damage</style>.", new SerializableEntityStateType(typeof(BaseKamehamehaState)));

            bodyComponent.gameObject.AddComponent<DBZAimIndicator>();

            // The hitbox goes on the loaded prefab's own transform, the same object the body
            // component belongs to.
            AddHitBoxes(bodyPrefab.transform);
        }

        /// <summary>
        /// modelName is the asset bundle name of the prefab. survivorName picks the switch case and
        /// forms the body name. survivorNameKey prefixes the language tokens, and statMultValue is
        /// the default stat multiplier.
        /// </summary>
        internal static void CreatePowerupSurvivor(string modelName, string survivorName, string survivorNameKey, float statMultValue)
        {
            GameObject bodyPrefab = Assets.MainAssetBundle.LoadAsset<GameObject>(modelName);

            SurvivorDef survivorDef = null;
            CharacterBody bodyComponent = DBZSurvivors.SetupNewDBZSurvivor(bodyPrefab, survivorName, ref survivorDef);

            bodyComponent.gameObject.AddComponent<PopoSuccBehaviour>();

            ConfigFile config = Utils.CreateConfig(bodyComponent);

            // This multiplier scales health, regen, damage, crit, armor and max Ki below. Move
            // speed, jump, attack speed and shield stay at base values.
            float PowerLevelBoost = config.Bind<float>(new ConfigDefinition("Powerup: Stat Multiplier", "Multiplier"), statMultValue, new ConfigDescription("")).Value;

            // For example, "Mr. Swolo (SSJ)" becomes "Mr. Swolo (SSJ)Body", the matching entry in
            // powerupBodyList.
            bodyComponent.name = survivorName + "Body";
            bodyComponent.baseNameToken = survivorNameKey + "_NAME";
            bodyComponent.subtitleNameToken = survivorNameKey + "_SUBTITLE";
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyComponent.rootMotionInMainState = false;
            bodyComponent.mainRootSpeed = 0;
            // With SSJ2's default of 1.6, max health is 176 plus 52.8 per level, damage is 19.2
            // plus 3.84 per level, armor is 32 and base crit is 1.6.
            bodyComponent.baseMaxHealth = 110f * PowerLevelBoost;
            bodyComponent.levelMaxHealth = 33f * PowerLevelBoost;
            bodyComponent.baseRegen = 1.5f * PowerLevelBoost;
            bodyComponent.levelRegen = 0.2f * PowerLevelBoost;
            bodyComponent.baseMaxShield = 0f;
            bodyComponent.levelMaxShield = 0f;
            bodyComponent.baseMoveSpeed = 7f;
            bodyComponent.levelMoveSpeed = 0f;
            bodyComponent.baseAcceleration = 110f;
            bodyComponent.baseJumpPower = 15;
            bodyComponent.levelJumpPower = 0f;
            bodyComponent.baseDamage = 12f * PowerLevelBoost;
            bodyComponent.levelDamage = 2.4f * PowerLevelBoost;
            bodyComponent.baseAttackSpeed = 1f;
            bodyComponent.levelAttackSpeed = 0f;
            bodyComponent.baseCrit = 1f * PowerLevelBoost;
            bodyComponent.levelCrit = 0f;
            bodyComponent.baseArmor = 20f * PowerLevelBoost;
            bodyComponent.levelArmor = 0f;
            bodyComponent.baseJumpCount = 2;
            bodyComponent.sprintingSpeedMultiplier = 1.45f;
            bodyComponent.wasLucky = false;
            bodyComponent.hideCrosshair = false;
            bodyComponent.hullClassification = HullClassification.Human;
            bodyComponent.isChampion = false;
            bodyComponent.currentVehicle = null;
            bodyComponent.skinIndex = 0U;
            bodyComponent.bodyColor = new Color(46 / 255f, 40 / 255f, 46 / 255f);

            // Max Ki is the multiplier times 1, so 1.1 for the 2nd form up to 2 for SSB. The base
            // form leaves maxKiValue as the setup left it.
            KiBehaviour kiBehaviour = bodyComponent.GetComponent<KiBehaviour>();
            kiBehaviour.hasPowerup = true;
            kiBehaviour.maxKiValue = 1f * PowerLevelBoost;

            EntityStateMachine stateMachine = bodyComponent.GetComponent<EntityStateMachine>();
            // Only powerup forms start in BasePowerupSpawnState. The base form keeps whatever
            // initial state the setup assigned.
            stateMachine.initialStateType = new SerializableEntityStateType(typeof(BasePowerupSpawnState));
            stateMachine.mainStateType = new SerializableEntityStateType(typeof(DBZCharacterMain));

            // vfxColor is left unset here and filled in by the switch case, so a name matching no
            // case keeps the default value.
            var dbzSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();

            dbzSurvivorDef.config = config;
            dbzSurvivorDef.powerupBodyList = powerupBodyList;

            // These are the same keys and defaults as the base form, bound against this body's
            // config object.
            dbzSurvivorDef.memory = new DBZSurvivorDef.PowerupMemory
            {
                spentKiCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Ki Spent", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,

                baseKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Kill", "Coefficient"), 1f, new ConfigDescription("FinalValue = xKillCoeff * baseKillCoefficient * powerupCount")).Value,
                regularKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Regular Enemy Kill", "Coefficient"), 0.01f, new ConfigDescription("")).Value,
                eliteKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Elite Kill", "Coefficient"), 0.02f, new ConfigDescription("")).Value,
                bossKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Kill", "Coefficient"), 0.035f, new ConfigDescription("")).Value,

                baseItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Item", "Coefficient"), 1f, new ConfigDescription("FinalValue = xItemCoeff * baseItemCoefficient * powerupCount")).Value,
                whiteItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: White Item", "Coefficient"), 0.001f, new ConfigDescription("")).Value,
                greenItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Green Item", "Coefficient"), 0.002f, new ConfigDescription("")).Value,
                bossItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Item", "Coefficient"), 0.003f, new ConfigDescription("")).Value,
                redItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Red Item", "Coefficient"), 0.0035f, new ConfigDescription("")).Value,
                lunarItemMaxCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Lunar Item Max Coefficient", "Coefficient"), 0.004f, new ConfigDescription("Random chance between 0 and this value.")).Value,
                moddedTierItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Modded Tier Item", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,

                baseDamageDealtCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Dealt", "Coefficient"), 0.0000005f, new ConfigDescription("FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.")).Value,
                baseDamageTakenCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Taken", "Coefficient"), 0.000005f, new ConfigDescription("FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount")).Value,

                requiredKillsForBonus = config.Bind<int>(new ConfigDefinition("Powerup: Required Kills For Bonus Gain", "Kills"), 100, new ConfigDescription("")).Value,
                bonusBasedOnRequiredKills = config.Bind<float>(new ConfigDefinition("Powerup: Bonus Based On Required Kills", "Bonus"), 0.0025f, new ConfigDescription("FinalValue = bonusBasedOnRequiredKills * powerupCount")).Value
            };

            bodyComponent.aimOriginTransform.localPosition = new Vector3(0, 1f, 0);

            SkillLocator skillLocator = bodyComponent.gameObject.GetComponent<SkillLocator>();

            // The cases compare survivorName with the name constants. A name matching none leaves
            // the body with no skills, no portrait and the model offset from setup.
            switch (survivorName)
            {
                case SURVIVOR2NAME:
                    // The 2nd form sits 1.05 units lower and keeps Popo's untinted VFX.
                    bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -1.05f, 0f);

                    dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.None;
                    bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("popo2").texture;

                    survivorDef.desiredSortPosition = 12.1f;

                    AddPassive(skillLocator);
                    AddPrimary(skillLocator);
                    // The token prefix here is the display name, not the KEY constant, so the keys
                    // become "Mr. Popo (2nd Form)_M2_NAME" and the like. The Swolo cases follow
                    // the same pattern.
                    AddSecondary(SURVIVOR2NAME, skillLocator, "_M2_NAME", "Dash Dual Kamehameha", "_M2_DESCRIPTION", "<style=cIsUtility>Evade</style> backwards twice then charge up two powerful single-handed Kamehameha for <style=cIsDamage>60% damage</style> each.", new SerializableEntityStateType(typeof(DashState2h)));
                    AddKiBlastSwitch(skillLocator);
                    AddUtility(skillLocator);
                    AddSpecial(SURVIVOR2NAME, skillLocator, "_SPEC_NAME", "Charge Kamehameha", "_SPEC_DESCRIPTION", "Charge a powerful Kamehameha for <style=cIsDamage>120%-360% damage</style>.", new SerializableEntityStateType(typeof(KamehamehaChargeState)));
                    break;
                case SWOLESURVIVORNAME:
                    // All three gold Swolo forms share the same -0.68 offset, the same secondary
                    // and the same utility setup.
                    bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -0.68f, 0f);

                    dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Gold;
                    bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("swolo").texture;

                    survivorDef.desiredSortPosition = 12.2f;

                    AddPassive(skillLocator);
                    AddPrimary(skillLocator);
                    AddSecondary(SWOLESURVIVORNAME, skillLocator, "_M2_NAME", "Final Dual Kamehameha", "_M2_DESCRIPTION", "Charge up two powerful single-handed Kamehameha for <style=cIsDamage>80% damage</style> each.", new SerializableEntityStateType(typeof(FinalDualKamehameha)));
                    AddKiBlastSwitch(skillLocator);
                    AddUtility(skillLocator);
                    AddSpecial(SWOLESURVIVORNAME, skillLocator, "_SPEC_NAME", "3X Kamehameha", "_SPEC_DESCRIPTION", "Charge a powerful Kamehameha for <style=cIsDamage>150%-450% damage</style>.", new SerializableEntityStateType(typeof(Kamehameha3XChargeState)));
                    break;
                // SSJ, SSJ2 and SSJ3 are configured identically apart from portrait sprite and
                // sort position. All three use Kamehameha10XChargeState as their special.
                case SWOLESURVIVORNAME1:
                    bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -0.68f, 0f);

                    dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Gold;
                    bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("swoloSSJ").texture;

                    survivorDef.desiredSortPosition = 12.3f;

                    AddPassive(skillLocator);
                    AddPrimary(skillLocator);
                    AddSecondary(SWOLESURVIVORNAME1, skillLocator, "_M2_NAME", "Final Dual Kamehameha", "_M2_DESCRIPTION", "Charge up two powerful single-handed Kamehameha for <style=cIsDamage>80% damage</style> each.", new SerializableEntityStateType(typeof(FinalDualKamehameha)));
                    AddKiBlastSwitch(skillLocator);
                    AddUtility(skillLocator);
                    AddSpecial(SWOLESURVIVORNAME1, skillLocator, "_SPEC_NAME", "10X Kamehameha", "_SPEC_DESCRIPTION", "Charge a powerful Kamehameha for <style=cIsDamage>150%-1500% damage</style>.", new SerializableEntityStateType(typeof(Kamehameha10XChargeState)));
                    break;
                case SWOLESURVIVORNAME2:
                    bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -0.68f, 0f);

                    dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Gold;
                    bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("swoloSSJ2").texture;

                    survivorDef.desiredSortPosition = 12.4f;

                    AddPassive(skillLocator);
                    AddPrimary(skillLocator);
                    AddSecondary(SWOLESURVIVORNAME2, skillLocator, "_M2_NAME", "Final Dual Kamehameha", "_M2_DESCRIPTION", "Charge up two powerful single-handed Kamehameha for <style=cIsDamage>80% damage</style> each.", new SerializableEntityStateType(typeof(FinalDualKamehameha)));
                    AddKiBlastSwitch(skillLocator);
                    AddUtility(skillLocator);
                    AddSpecial(SWOLESURVIVORNAME2, skillLocator, "_SPEC_NAME", "10X Kamehameha", "_SPEC_DESCRIPTION", "Charge a powerful Kamehameha for <style=cIsDamage>150%-1500% damage</style>.", new SerializableEntityStateType(typeof(Kamehameha10XChargeState)));
                    break;
                case SWOLESURVIVORNAME3:
                    bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -0.68f, 0f);

                    dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Gold;
                    bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("swoloSSJ3").texture;

                    survivorDef.desiredSortPosition = 12.5f;

                    AddPassive(skillLocator);
                    AddPrimary(skillLocator);
                    AddSecondary(SWOLESURVIVORNAME3, skillLocator, "_M2_NAME", "Final Dual Kamehameha", "_M2_DESCRIPTION", "Charge up two powerful single-handed Kamehameha for <style=cIsDamage>80% damage</style> each.", new SerializableEntityStateType(typeof(FinalDualKamehameha)));
                    AddKiBlastSwitch(skillLocator);
                    AddUtility(skillLocator);
                    AddSpecial(SWOLESURVIVORNAME3, skillLocator, "_SPEC_NAME", "10X Kamehameha", "_SPEC_DESCRIPTION", "Charge a powerful Kamehameha for <style=cIsDamage>150%-1500% damage</style>.", new SerializableEntityStateType(typeof(Kamehameha10XChargeState)));
                    break;
                case SWOLESURVIVORNAMEB:
                    bodyComponent.gameObject.GetComponent<ModelLocator>().modelBaseTransform.localPosition = new Vector3(0f, -0.85f, 0f);

                    // SSB is the final form, so it cannot power up further.
                    kiBehaviour.hasPowerup = false;

                    dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Blue;
                    // This clears only this def's reference. The static list shared by the other
                    // defs stays intact.
                    dbzSurvivorDef.powerupBodyList = null;

                    // The portrait sprite asset is named "swoloSSJB", not the "swoloSSB" model
                    // name.
                    bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("swoloSSJB").texture;

                    survivorDef.desiredSortPosition = 12.6f;

                    AddPassive(skillLocator);
                    AddPrimary(skillLocator);
                    // The final argument swaps the secondary's icon to the "special" sprite.
                    AddSecondary(SWOLESURVIVORNAMEB, skillLocator, "_M2_NAME", "100X Beast Kamehameha", "_M2_DESCRIPTION", "Quickly charge a powerful Kamehameha for <style=cIsDamage>300%-1500% damage</style>.", new SerializableEntityStateType(typeof(BeastKamehameha)), "special");
                    // AddSwitch replaces AddKiBlastSwitch for this form, pairing the secondary
                    // with Ray Blast. The keys concatenate without an underscore, for example
                    // "SWOLOSSJBALT_M2_NAME".
                    AddSwitch(SWOLESURVIVORNAMEB, skillLocator, "ALT_M2_NAME", "Ray Blast", "ALT_M2_DESCRIPTION", "Instantly shock an enemy for <style=cIsDamage>150%</style> damage.", new SerializableEntityStateType(typeof(RayBlast)), "ray");
                    AddUtility(skillLocator);
                    // The special's icon is overridden with the "genkidama" sprite.
                    AddSpecial(SWOLESURVIVORNAMEB, skillLocator, "_SPEC_NAME", "Beast Genkidama", "_SPEC_DESCRIPTION", "Charge a extremely powerful sphere of pure life energy by consuming nearby life energy for <style=cIsDamage>250%</style> damage, then release it. It explodes on collision, dealing all the damage it gathered at once in a large radius.", new SerializableEntityStateType(typeof(BaseGenkidamaState)), "genkidama");
                    break;
            }
            // Registration happens after the switch, so the catalog receives the def with the
            // case's vfxColor and powerupBodyList values set.
            DBZSurvivorCatalog.AddDBZSurvivorDef(bodyComponent.baseNameToken, dbzSurvivorDef);

            // Every powerup form gets the same description, outro and failure text under its own
            // key prefix.
            string description = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > ";
            string fantasyOutro = "..and so he left, the beast unleashed.";
            string fantasyFail = "..and so he vanished, to be revived by Shenlong once more.";

            LanguageAPI.Add(survivorNameKey + "_NAME", survivorName);
            LanguageAPI.Add(survivorNameKey + "_DESCRIPTION", description);
            // All six forms share this subtitle text.
            LanguageAPI.Add(survivorNameKey + "_SUBTITLE", "The Beast Within");
            LanguageAPI.Add(survivorNameKey + "_OUTRO", fantasyOutro);
            LanguageAPI.Add(survivorNameKey + "_FAIL", fantasyFail);

            survivorDef.primaryColor = bodyComponent.bodyColor;
            // Defaults to true, so the forms stay out of character select unless a body's config
            // sets "Hidden" to false.
            survivorDef.hidden = config.Bind<bool>(new ConfigDefinition("Hidden Survivor", "Hidden"), true, new ConfigDescription("Hide in Character Select")).Value;

            bodyComponent.gameObject.AddComponent<DBZAimIndicator>();

            AddHitBoxes(bodyPrefab.transform);
        }

        /// <summary>
        /// Turns on the built-in passive slot and points it at the shared tokens registered in
        /// RegisterStates, with the "passive" icon.
        /// </summary>
        private static void AddPassive(SkillLocator skillLocator)
        {
            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "POPO_PASSIVE_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "POPO_PASSIVE_DESCRIPTION";
            skillLocator.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("passive");
        }

        /// <summary>
        /// Builds the melee primary on the "Weapon" state machine. Stock, recharge and consumption
        /// are all zero, so the skill does not use charges.
        /// </summary>
        private static void AddPrimary(SkillLocator skillLocator)
        {
            var skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();

            // This runs once per body, seven times in all, always with the same key and text.
            LanguageAPI.Add("POPO_M1", "Fierce Fist");

            skillDef.activationStateMachineName = "Weapon";
            skillDef.activationState = new SerializableEntityStateType(typeof(DBZMeleeSkillState));
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 0;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("m1");
            skillDef.skillDescriptionToken = "DBZ_MELEE_SKILL_DESCRIPTION";
            skillDef.skillName = "POPO_M1";
            skillDef.skillNameToken = "POPO_M1";
            ContentAddition.AddSkillDef(skillDef);

            // This wiring recurs in every slot helper. The GenericSkill's private _skillFamily
            // field is set by reflection to a new family with a one-element variants array, then
            // read back through the skillFamily property so its single variant can be filled.
            skillLocator.primary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.primary, "_skillFamily", newFam);
            SkillFamily skillFamily = skillLocator.primary.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(skillFamily);
        }

        /// <summary>
        /// The secondary runs on the "NoMovement" state machine, with one charge recharging over 6
        /// seconds and the cooldown starting only when the skill ends.
        /// </summary>
        private static void AddSecondary(string survivorNameKey, SkillLocator skillLocator, string nameKey, string Name, string descriptionKey, string Description, SerializableEntityStateType state, string spriteName = "m2")
        {
            LanguageAPI.Add(survivorNameKey + nameKey, Name);
            LanguageAPI.Add(survivorNameKey + descriptionKey, Description);

            var skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = state;
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 6f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>(spriteName);
            skillDef.skillDescriptionToken = survivorNameKey + descriptionKey;
            skillDef.skillName = survivorNameKey + nameKey;
            skillDef.skillNameToken = survivorNameKey + nameKey;
            // kiCost and isSwitch are DBZSkillDef fields. The switch flag pairs this skill with
            // the one that AddKiBlastSwitch or AddSwitch lists beside it.
            skillDef.kiCost = 0.2f;
            skillDef.isSwitch = true;
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", newFam);
            SkillFamily skillFamily = skillLocator.secondary.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(skillFamily);
        }

        /// <summary>
        /// Builds the Ki Blast alternative to the secondary on the "Slide" state machine. It has a
        /// 0.4 s recharge and does not cancel sprinting. Its token keys are fixed and not added
        /// here.
        /// </summary>
        private static void AddKiBlastSwitch(SkillLocator skillLocator, string spriteName = "m2alt")
        {
            var skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "Slide";
            skillDef.activationState = new SerializableEntityStateType(typeof(KiBlast));
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 0.4f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>(spriteName);
            skillDef.skillDescriptionToken = "DBZ_KIBLAST_SKILL_DESCRIPTION";
            skillDef.skillName = "DBZ_KIBLAST_SKILL_NAME";
            skillDef.skillNameToken = "DBZ_KIBLAST_SKILL_NAME";
            skillDef.kiCost = 0.05f;
            skillDef.isSwitch = true;
            skillDef.isAimBased = true;
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            ContentAddition.AddSkillDef(skillDef);

            // This GenericSkill goes into no SkillLocator slot. It is reached only through the
            // SkillSwitchBehaviour list below.
            GenericSkill extraSkill = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(extraSkill, "_skillFamily", newFam);
            SkillFamily skillFamily = extraSkill.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(skillFamily);

            SkillSwitchBehaviour switchComponent = skillLocator.gameObject.AddComponent<SkillSwitchBehaviour>();
            // The list holds the current secondary's def first and Ki Blast second. It needs
            // skillLocator.secondary to exist already, which is why every caller adds the
            // secondary first.
            switchComponent.secondarySkillDefList = new List<SkillDef>() { skillLocator.secondary.skillFamily.variants[0].skillDef, skillDef };
        }

        /// <summary>
        /// Builds the same switchable Slide skill as AddKiBlastSwitch, but with the state, tokens
        /// and text passed in. Its name and description tokens are registered here. Only the SSB
        /// form calls it.
        /// </summary>
        private static void AddSwitch(string survivorNameKey, SkillLocator skillLocator, string nameKey, string Name, string descriptionKey, string Description, SerializableEntityStateType state, string spriteName = "m2alt")
        {
            LanguageAPI.Add(survivorNameKey + nameKey, Name);
            LanguageAPI.Add(survivorNameKey + descriptionKey, Description);

            var skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "Slide";
            skillDef.activationState = state;
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 0.4f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>(spriteName);
            skillDef.skillDescriptionToken = survivorNameKey + descriptionKey;
            skillDef.skillName = survivorNameKey + nameKey;
            skillDef.skillNameToken = survivorNameKey + nameKey;
            skillDef.kiCost = 0.05f;
            skillDef.isSwitch = true;
            skillDef.isAimBased = true;
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            ContentAddition.AddSkillDef(skillDef);

            GenericSkill extraSkill = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(extraSkill, "_skillFamily", newFam);
            SkillFamily skillFamily = extraSkill.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(skillFamily);

            SkillSwitchBehaviour switchComponent = skillLocator.gameObject.AddComponent<SkillSwitchBehaviour>();
            // As with Ki Blast, the existing secondary's def comes first in the list and this
            // skill second.
            switchComponent.secondarySkillDefList = new List<SkillDef>() { skillLocator.secondary.skillFamily.variants[0].skillDef, skillDef };
        }

        /// <summary>
        /// Builds the utility on the "NoMovement" machine running BaseKiState, with no stock or
        /// recharge. The "DBZ_KICHARGE" tokens are used but not registered here.
        /// </summary>
        private static void AddUtility(SkillLocator skillLocator, string spriteName = "utility")
        {
            var skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = new SerializableEntityStateType(typeof(BaseKiState));
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 0;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>(spriteName);
            skillDef.skillDescriptionToken = "DBZ_KICHARGE_DESCRIPTION";
            skillDef.skillName = "DBZ_KICHARGE_NAME";
            skillDef.skillNameToken = "DBZ_KICHARGE_NAME";

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.utility = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.utility, "_skillFamily", newFam);
            SkillFamily skillFamily = skillLocator.utility.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(skillFamily);
        }

        /// <summary>
        /// Builds the special on the "NoMovement" machine with one charge, a 12-second recharge
        /// that starts after the skill ends, and a Ki cost of 0.55.
        /// </summary>
        private static void AddSpecial(string survivorNameKey, SkillLocator skillLocator, string nameKey, string Name, string descriptionKey, string Description, SerializableEntityStateType state, string spriteName = "special")
        {
            LanguageAPI.Add(survivorNameKey + nameKey, Name);
            LanguageAPI.Add(survivorNameKey + descriptionKey, Description);

            var skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = state;
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 12;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>(spriteName);
            skillDef.skillDescriptionToken = survivorNameKey + descriptionKey;
            skillDef.skillName = survivorNameKey + nameKey;
            skillDef.skillNameToken = survivorNameKey + nameKey;
            skillDef.kiCost = 0.55f;
            // isSwitch is left untouched here, unlike the secondary and the switch skills.
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            ContentAddition.AddSkillDef(skillDef);

            // Assigned to the special slot, then wired to a fresh one-variant family through the
            // same reflection pattern as the other slots.
            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();

            SkillFamily newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", newFam);
            SkillFamily skillFamily = skillLocator.special.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(skillFamily);
        }
    }
}
