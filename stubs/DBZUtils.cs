// Stand-in for DBZUtils, the library mod that the plug-in depends on: survivor setup, config,
// Ki, the skill defs and behaviours, and the base skill states, small but doing their work.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace DBZUtils
{
    public static class DBZSurvivors
    {
        /// <summary>
        /// Builds the body prefab around the given model itself, fills survivorDef and registers
        /// the body and the survivor.
        /// </summary>
        public static CharacterBody SetupNewDBZSurvivor(GameObject model, string name, ref SurvivorDef survivorDef)
        {
            var bodyObject = new GameObject(name + "Body", false);
            var modelBase = new GameObject("ModelBase", false);
            var aimOrigin = new GameObject("AimOrigin", false);
            modelBase.transform.parent = bodyObject.transform;
            aimOrigin.transform.parent = bodyObject.transform;
            model.transform.parent = modelBase.transform;
            model.AddComponent<CharacterModel>();
            model.AddComponent<AnimationEventBehaviour>();

            var body = bodyObject.AddComponent<CharacterBody>();
            body.aimOriginTransform = aimOrigin.transform;
            foreach (var type in new[] { typeof(HealthComponent), typeof(TeamComponent), typeof(HurtBox), typeof(Inventory), typeof(InputBankTest), typeof(CharacterMotor), typeof(CharacterDirection), typeof(SkillLocator), typeof(KiBehaviour) })
            {
                bodyObject.AddComponent(type);
            }
            var modelLocator = bodyObject.AddComponent<ModelLocator>();
            modelLocator.modelTransform = model.transform;
            modelLocator.modelBaseTransform = modelBase.transform;
            foreach (var machineName in new[] { "Body", "Weapon", "NoMovement", "Slide" })
            {
                var machine = bodyObject.AddComponent<EntityStateMachine>();
                machine.customName = machineName;
                machine.initialStateType = machine.mainStateType = new SerializableEntityStateType(machineName == "Body" ? typeof(DBZCharacterMain) : typeof(Idle));
            }

            survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = bodyObject;
            survivorDef.cachedName = name;
            ContentAddition.AddBody(bodyObject);
            ContentAddition.AddSurvivorDef(survivorDef);
            return body;
        }
    }

    public static class Utils
    {
        public static GameObject CreateHitbox(string name, Transform parent, Vector3 scale)
        {
            var hitbox = new GameObject(name, false);
            hitbox.transform.parent = parent;
            hitbox.transform.localScale = scale;
            return hitbox;
        }

        /// <summary>The body's own config file, named after the body.</summary>
        public static ConfigFile CreateConfig(CharacterBody body) => new ConfigFile(Path.Combine(Paths.ConfigPath, body.name + ".cfg"), true);

        public static void RegisterEffect(GameObject effect, float duration, string soundName, bool applyScale, bool parentToReferencedTransform) => ContentAddition.AddEffect(effect);
    }

    public class DBZSurvivorDef : ScriptableObject
    {
        public enum VFXColor { None, Gold, Blue }

        public struct PowerupMemory
        {
            public float spentKiCoefficient, baseKillCoefficient, regularKillCoefficient, eliteKillCoefficient, bossKillCoefficient;
            public float baseItemCoefficient, whiteItemCoefficient, greenItemCoefficient, bossItemCoefficient, redItemCoefficient;
            public float lunarItemMaxCoefficient, moddedTierItemCoefficient, baseDamageDealtCoefficient, baseDamageTakenCoefficient;
            public int requiredKillsForBonus;
            public float bonusBasedOnRequiredKills;
        }

        public VFXColor vfxColor;
        public ConfigFile config;
        public List<string> powerupBodyList;
        public PowerupMemory memory;
    }

    public static class DBZSurvivorCatalog
    {
        static readonly Dictionary<string, DBZSurvivorDef> entries = new Dictionary<string, DBZSurvivorDef>();

        public static void AddDBZSurvivorDef(string nameToken, DBZSurvivorDef survivorDef) => entries[nameToken] = survivorDef;
        public static DBZSurvivorDef GetDBZSurvivorDef(string nameToken) => entries.TryGetValue(nameToken, out var survivorDef) ? survivorDef : null;
    }

    public class DBZSkillDef : SkillDef
    {
        public float kiCost;
        public bool isSwitch, isAimBased;
        public string[] newKeywordTokens = new string[0];
    }

    public class KiBehaviour : MonoBehaviour
    {
        public bool hasPowerup;
        public float maxKiValue = 1f;
        public float kiValue;

        public void AddKi(float amount) => kiValue = Mathf.Clamp(kiValue + amount, 0, maxKiValue);
    }

    public class SkillSwitchBehaviour : MonoBehaviour
    {
        public List<SkillDef> secondarySkillDefList;
        public Ray aimRay;
        public int executableSkills;

        public void SetExecutableSkills(int count) => executableSkills = count;
    }

    /// <summary>The model's animation events; the animation sets them and the states consume them.</summary>
    public class AnimationEventBehaviour : MonoBehaviour
    {
        public int dashCount;
        public bool stopDash, nextState, charge;
    }

    /// <summary>Locks the nearest enemy body in front of the aim, within range.</summary>
    public class DBZAimIndicator : MonoBehaviour
    {
        public float range = 100f;
        public HurtBox target;

        void FixedUpdate()
        {
            var bank = GetComponent<InputBankTest>();
            var team = GetComponent<TeamComponent>().teamIndex;
            target = Engine.Live<CharacterBody>()
                .Where(b => b.teamComponent.teamIndex != team && Vector3.Dot((b.corePosition - bank.aimOrigin).normalized, bank.aimDirection.normalized) > 0.9f)
                .Where(b => Vector3.Distance(b.corePosition, bank.aimOrigin) <= range)
                .OrderBy(b => Vector3.Distance(b.corePosition, bank.aimOrigin))
                .Select(b => b.mainHurtBox).FirstOrDefault();
        }
    }

    public static class Prefabs
    {
        public static readonly GameObject chargeFXCyan = new GameObject("ChargeFXCyan", false);
        public static readonly GameObject KiBlastMuzzleFlashRed = new GameObject("KiBlastMuzzleFlashRed", false);
        public static readonly GameObject rayBlastEffect = new GameObject("RayBlastEffect", false);
        public static readonly GameObject rayBlastImpactEffect = new GameObject("RayBlastImpactEffect", false);
        public static readonly GameObject popoSuccEffect = new GameObject("PopoSuccEffect", false);
    }

    public static class Sounds
    {
        public const uint Play_DBZ_Common_Charge = 1, Play_DBZ_Common_KiBlast = 2, Play_DBZ_Common_Shunpo = 3;
        public const uint Play_DBZ_Common_RayBlast_Impact = 4, Play_DBZ_Common_Consume = 5;
    }

    public class DBZCharacterMain : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            characterDirection.moveVector = inputBank.moveVector;
        }
    }

    public class BasePowerupSpawnState : EntityState
    {
        public override void OnEnter() => outer.SetNextStateToMain();
    }

    public class BaseDBZSkillState : BaseSkillState
    {
        protected SkillSwitchBehaviour skillBehaviour;
        protected KiBehaviour kiBehaviour;
        protected AnimationEventBehaviour eventBehaviour;
        protected Animator animator;

        public override void OnEnter()
        {
            base.OnEnter();
            skillBehaviour = GetComponent<SkillSwitchBehaviour>();
            kiBehaviour = GetComponent<KiBehaviour>();
            eventBehaviour = GetModelTransform().GetComponent<AnimationEventBehaviour>();
            animator = GetModelAnimator();
        }

        /// <summary>A skill of the mod's own can take over from any of them.</summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        protected void AdjustModelForwardAimVector()
        {
            var aim = GetAimRay().direction;
            characterDirection.forward = new Vector3(aim.x, 0, aim.z).normalized;
        }

        /// <summary>Each enemy body within radius of the aim ray from the muzzle takes body damage x coefficient.</summary>
        protected void FireBeam(string muzzle, float radius, float coefficient)
        {
            var ray = new Ray(FindModelChild(muzzle).position, GetAimRay().direction);
            var team = characterBody.teamComponent.teamIndex;
            foreach (var enemy in Engine.Live<CharacterBody>().Where(b => b.teamComponent.teamIndex != team))
            {
                var offset = enemy.corePosition - ray.origin;
                float along = Vector3.Dot(offset, ray.direction);
                if (along < 0 || (offset - ray.direction * along).magnitude > radius) continue;
                enemy.healthComponent.TakeDamage(new DamageInfo { attacker = gameObject, inflictor = gameObject, damage = characterBody.damage * coefficient, position = enemy.corePosition });
            }
        }
    }

    public class DBZMeleeSkillState : BaseDBZSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            outer.SetNextStateToMain();
        }
    }

    public class BaseKiState : DBZMeleeSkillState { }

    public class BaseGenkidamaState : DBZMeleeSkillState { }

    /// <summary>Plays its animation, charges, then hands on to SetState's state with its coefficient.</summary>
    public class BaseKamehamehaState : BaseDBZSkillState
    {
        public float damageCoefficient = 1.2f;
        protected float chargeDuration = 1f;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation();
        }

        protected virtual void PlayAnimation() => PlayAnimation("FullBody, Override", "KamehamehaCharge");

        protected virtual void SetState() => outer.SetNextState(new KamehamehaFireState());

        protected virtual bool ButtonReleased() => false;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (outer.nextState == null && (fixedAge >= chargeDuration || ButtonReleased()))
            {
                SetState();
                if (outer.nextState is KamehamehaFireState fire) fire.damageCoefficient = damageCoefficient;
            }
        }
    }

    public class KamehamehaChargeState : BaseKamehamehaState
    {
        protected override bool ButtonReleased() => isAuthority && !IsKeyDownAuthority();
    }

    public class Kamehameha3XChargeState : KamehamehaChargeState { }

    public class Kamehameha10XChargeState : KamehamehaChargeState { }

    public class Kamehameha100XChargeState : KamehamehaChargeState { }

    public class KamehamehaFireState : BaseDBZSkillState
    {
        public string beamMuzzle = "beamMuzzle";
        public float beamRadius = 1f;
        public float damageCoefficient;
        protected float duration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            FireBeam(beamMuzzle, beamRadius, damageCoefficient);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration) outer.SetNextStateToMain();
        }
    }

    public class DualKamehamehaBaseState : BaseDBZSkillState
    {
        protected float baseDamageCoefficient = 0.6f;
        protected float chargeDuration = 1f;
        protected uint chargeSFX = Sounds.Play_DBZ_Common_Charge;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayChargeVFX();
            PlaySound();
        }

        protected virtual void PlayChargeVFX()
        {
            EffectManager.SimpleMuzzleFlash(Prefabs.chargeFXCyan, gameObject, "muzzleHandR", false);
            EffectManager.SimpleMuzzleFlash(Prefabs.chargeFXCyan, gameObject, "muzzleHandL", false);
        }

        protected virtual void PlaySound() => AkSoundEngine.PostEvent(chargeSFX, gameObject);

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (outer.nextState == null && fixedAge >= chargeDuration) outer.SetNextState(new DualKamehamehaFireState { damageCoefficient = baseDamageCoefficient });
        }
    }

    /// <summary>One beam from each hand.</summary>
    public class DualKamehamehaFireState : KamehamehaFireState
    {
        public override void OnEnter()
        {
            beamMuzzle = "muzzleHandR";
            base.OnEnter();
            FireBeam("muzzleHandL", beamRadius, damageCoefficient);
        }
    }

    /// <summary>Plays, flashes and posts its sound, takes the aim indicator's target, fires once and ends.</summary>
    public class BaseKiBlastState : BaseDBZSkillState
    {
        protected string animName = "KiBlastR", muzzleString = "muzzleHandR";
        protected uint chargeID = Sounds.Play_DBZ_Common_KiBlast, fireID;
        protected GameObject muzzleFlashPrefab = Prefabs.chargeFXCyan;
        protected float baseDamageCoefficient = 1f;
        protected HurtBox target;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Gesture, Override", animName);
            AkSoundEngine.PostEvent(chargeID, gameObject);
            EffectManager.SimpleMuzzleFlash(muzzleFlashPrefab, gameObject, muzzleString, false);
            target = GetComponent<DBZAimIndicator>()?.target;
            Fire();
            outer.SetNextStateToMain();
        }

        protected virtual void Fire()
        {
            if (target) target.healthComponent.TakeDamage(new DamageInfo { attacker = gameObject, inflictor = gameObject, damage = characterBody.damage * baseDamageCoefficient, position = target.transform.position });
        }
    }
}
