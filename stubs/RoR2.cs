// Stand-in for the game (RoR2, its skills, projectiles and orbs, EntityStates and ChildLocator):
// only the members that the plug-in, the example and the tests use, working on the stand-in engine.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public enum HullClassification { Human }

    public enum TeamIndex { None = -1, Neutral, Player, Monster }

    public enum DamageType { Generic }

    public enum DamageColorIndex { Default }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags { None = 0, ImmuneToExecutes = 8 }

        /// <summary>Raised when a spawned body starts.</summary>
        public static event Action<CharacterBody> onBodyStartGlobal;

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield;
        public float baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage;
        public float baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor, sprintingSpeedMultiplier;
        public int baseJumpCount;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public GameObject currentVehicle;
        public uint skinIndex;
        public Color bodyColor;
        public Transform aimOriginTransform;
        public float level = 1;
        public bool hasEffectiveAuthority = true;

        public float damage => baseDamage + levelDamage * (level - 1);
        public float maxHealth => baseMaxHealth + levelMaxHealth * (level - 1);
        public Vector3 corePosition => transform.position;
        public Vector3 footPosition => transform.position;
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public HurtBox mainHurtBox => GetComponent<HurtBox>();
        public Inventory inventory => GetComponent<Inventory>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        void Start() => onBodyStartGlobal?.Invoke(this);
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;
        public CharacterBody body => GetComponent<CharacterBody>();

        void Awake() => health = body ? body.maxHealth : 0;

        public void TakeDamage(DamageInfo damageInfo) => health -= damageInfo.damage;
    }

    /// <summary>Kept on the body's own object, so the body and its health are found from it.</summary>
    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.Player;
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class DamageInfo
    {
        public GameObject attacker, inflictor;
        public float damage, procCoefficient;
        public Vector3 position;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public bool rejected;
    }

    public class ItemDef : ScriptableObject { }

    public static class RoR2Content
    {
        public static class Items
        {
            public static readonly ItemDef SecondarySkillMagazine = new ItemDef { name = "SecondarySkillMagazine" };
        }
    }

    public class Inventory : MonoBehaviour
    {
        Dictionary<ItemDef, int> counts;

        public void GiveItem(ItemDef itemDef, int count = 1) => (counts ?? (counts = new Dictionary<ItemDef, int>()))[itemDef] = GetItemCount(itemDef) + count;
        public int GetItemCount(ItemDef itemDef) => counts != null && counts.TryGetValue(itemDef, out var count) ? count : 0;
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState { public bool down; }

        public Vector3 aimDirection = Vector3.forward, moveVector;
        public ButtonState skill1, skill2, skill3, skill4;
        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOriginTransform.position;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity, rootMotion;

        void FixedUpdate()
        {
            transform.position += velocity * Time.fixedDeltaTime + rootMotion;
            rootMotion = Vector3.zero;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector, forward = Vector3.forward;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
    }

    public class CharacterModel : MonoBehaviour { }

    public class ShakeEmitter : MonoBehaviour { }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
    }

    public class GenericSkill : MonoBehaviour
    {
        private SkillFamily _skillFamily = null;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => _skillFamily.variants[0].skillDef;

        /// <summary>Puts the skill's state on the machine that its def names, if that machine can be interrupted.</summary>
        public bool ExecuteIfReady()
        {
            var machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
            var state = skillDef.activationState.Instantiate();
            if (state is BaseSkillState skillState) skillState.activatorSkillSlot = this;
            return machine.SetInterruptState(state, skillDef.interruptPriority);
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        public EntityState nextState { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) => gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        void Start()
        {
            if (state == null) SetState(initialStateType.Instantiate());
        }

        void FixedUpdate()
        {
            if (nextState != null)
            {
                var newState = nextState;
                nextState = null;
                SetState(newState);
            }
            state?.FixedUpdate();
        }

        void SetState(EntityState newState)
        {
            state?.OnExit();
            state = newState;
            newState.outer = this;
            newState.OnEnter();
        }

        public void SetNextState(EntityState newNextState)
        {
            newNextState.outer = this;
            nextState = newNextState;
        }

        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            var current = nextState ?? state;
            if (current != null && current.GetMinimumInterruptPriority() > interruptPriority) return false;
            SetNextState(newNextState);
            return true;
        }
    }

    public static class TeleportHelper
    {
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition) => body.transform.position = targetFootPosition;
    }

    public struct LayerIndex
    {
        public int intVal;
        public int mask => 1 << intVal;

        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
    }

    public class EffectData
    {
        public Vector3 origin;
        public float genericFloat;
        public HurtBox hurtBox;

        public void SetHurtBoxReference(HurtBox hurtBox) => this.hurtBox = hurtBox;
    }

    /// <summary>Effects are not drawn here: the manager keeps what it was asked to play.</summary>
    public static class EffectManager
    {
        public static readonly List<(GameObject effectPrefab, EffectData effectData, string muzzleName)> played = new List<(GameObject, EffectData, string)>();

        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) => played.Add((effectPrefab, effectData, null));

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) => played.Add((effectPrefab, new EffectData { origin = position }, null));

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            var muzzle = obj.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild(muzzleName);
            played.Add((effectPrefab, new EffectData { origin = muzzle.position }, muzzleName));
        }
    }

    public static class InstanceTracker
    {
        static class Instances<T> { public static readonly List<T> list = new List<T>(); }

        public static List<T> GetInstancesList<T>() => Instances<T>.list;
        public static void Add<T>(T instance) => Instances<T>.list.Add(instance);
        public static void Remove<T>(T instance) => Instances<T>.list.Remove(instance);
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public string cachedName;
        public Color primaryColor;
        public float desiredSortPosition;
        public bool hidden;

        /// <summary>The body's name token, which the plug-in sets after the survivor is made.</summary>
        public string displayNameToken => bodyPrefab.GetComponent<CharacterBody>().baseNameToken;
    }

    public static class SurvivorCatalog
    {
        /// <summary>Every registered survivor in character select order.</summary>
        public static IEnumerable<SurvivorDef> orderedSurvivorDefs => ContentAddition.survivorDefs.OrderBy(s => s.desiredSortPosition);
    }

    public static class Language
    {
        public static string GetString(string token) => LanguageAPI.tokens.TryGetValue(token, out var text) ? text : token;
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public readonly string name;

            public Node(string name, bool isFolder, Node parent = null) { this.name = name; }
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
        public SerializableEntityStateType activationState;
        public InterruptPriority interruptPriority;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation;
        public Sprite icon;
        public string[] keywordTokens;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants;
    }
}

namespace RoR2.Projectile
{
    /// <summary>In InstanceTracker's list while enabled.</summary>
    public class ProjectileController : MonoBehaviour
    {
        public bool cannotBeDeleted;
        public TeamFilter teamFilter => GetComponent<TeamFilter>();

        void OnEnable() => InstanceTracker.Add(this);
        void OnDisable() => InstanceTracker.Remove(this);
    }

    public class ProjectileGhostController : MonoBehaviour { }
}

namespace RoR2.Orbs
{
    public class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        internal float age;

        protected float distanceToTarget => target ? Vector3.Distance(origin, target.transform.position) : 0;

        public virtual void Begin() { }
        public virtual void OnArrival() { }
    }

    /// <summary>Flies the orbs on the engine steps: each arrives once its duration has passed.</summary>
    public class OrbManager : MonoBehaviour
    {
        static OrbManager current;
        readonly List<Orb> orbs = new List<Orb>();

        public static OrbManager instance => current ? current : (current = new GameObject("OrbManager").AddComponent<OrbManager>());

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orbs.Add(orb);
        }

        void FixedUpdate()
        {
            foreach (var orb in orbs.ToList())
            {
                orb.age += Time.fixedDeltaTime;
                if (orb.age < orb.duration) continue;
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }
}

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }

        internal EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        protected float fixedAge;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => GetComponent<InputBankTest>();
        protected SkillLocator skillLocator => GetComponent<SkillLocator>();
        protected bool isAuthority => !characterBody || characterBody.hasEffectiveAuthority;

        protected T GetComponent<T>() => outer.GetComponent<T>();

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;

        protected Ray GetAimRay() => new Ray(inputBank.aimOrigin, inputBank.aimDirection);
        protected Transform GetModelTransform() => GetComponent<ModelLocator>()?.modelTransform;
        protected Animator GetModelAnimator() => GetModelTransform()?.GetComponent<Animator>();
        protected Transform FindModelChild(string childName) => GetModelTransform().GetComponent<ChildLocator>().FindChild(childName);
        protected void PlayAnimation(string layerName, string animationStateName) => GetModelAnimator()?.Play(animationStateName);
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) => GetModelAnimator()?.Play(animationStateName);
    }

    /// <summary>What a skill's machine holds between skills.</summary>
    public class Idle : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    public class BaseSkillState : EntityState
    {
        public GenericSkill activatorSkillSlot;

        /// <summary>Whether the button of the skill slot that started this state is held.</summary>
        protected bool IsKeyDownAuthority()
        {
            var slots = new[] { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special };
            var buttons = new[] { inputBank.skill1, inputBank.skill2, inputBank.skill3, inputBank.skill4 };
            int slot = Array.IndexOf(slots, activatorSkillSlot);
            return slot >= 0 && buttons[slot].down;
        }
    }
}

public class ChildLocator : MonoBehaviour
{
    public Transform FindChild(string childName) => transform.Find(childName);
}
