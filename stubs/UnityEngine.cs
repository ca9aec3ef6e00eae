// Stand-in for the Unity engine (UnityEngine, its Networking and Addressables parts) and the Wwise
// sound call: not the engine, only the members that the plug-in, the example and the tests use.
// Bundle and Addressables assets and PrefabAPI clones are prefabs and never run; new GameObject and
// Instantiate make live objects. Engine.Step() is this stand-in's own call: one fixed step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        /// <summary>
        /// Destroy takes effect at once here: components are removed, OnDisable runs and the object
        /// leaves the live list during the call, whereas Unity defers destruction to the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                foreach (var child in gameObject.Tree().ToList())
                {
                    foreach (var component in child.components.ToList()) Destroy(component);
                    child.destroyed = true;
                    Engine.objects.Remove(child);
                }
            }
            else if (obj is Component component && !component.destroyed)
            {
                if (component is MonoBehaviour behaviour && component.gameObject.live && behaviour.enabled) behaviour.Send("OnDisable");
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else if (obj != null) obj.destroyed = true;
        }

        /// <summary>
        /// The rotation argument is ignored here; Unity applies it to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = original.Clone(original.name + "(Clone)", true);
            copy.transform.position = position;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool live;
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live, bool withTransform = true)
        {
            this.name = name;
            this.live = live;
            if (live) Engine.objects.Add(this);
            if (withTransform) transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (live && component is MonoBehaviour behaviour) behaviour.Wake();
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t) transform = t;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        /// <summary>
        /// includeInactive is ignored: this stub returns the components of the whole subtree, while
        /// Unity skips inactive objects unless it is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(child => child.gameObject.Tree()));

        /// <summary>Copies the hierarchy with its components; references inside it point at the copies.</summary>
        internal GameObject Clone(string newName, bool asLive)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(map, asLive, null);
            copy.name = newName;
            foreach (var component in map.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(component);
                        if (value is Object reference && map.TryGetValue(reference, out var mapped)) field.SetValue(component, mapped);
                    }
                }
            }
            if (asLive) foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true)) behaviour.Wake();
            return copy;
        }

        GameObject CloneTree(Dictionary<Object, Object> map, bool asLive, Transform parent)
        {
            var copy = new GameObject(name, asLive, false) { layer = layer };
            map[this] = copy;
            foreach (var component in components)
            {
                var componentCopy = component.Copy();
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            copy.transform.parent = parent;
            foreach (var child in transform.children) child.gameObject.CloneTree(map, asLive, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal virtual Component Copy() => (Component)MemberwiseClone();

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// World position is just the sum of local positions up the chain; Unity also applies the
        /// parents' rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy.children = new List<Transform>();
            copy.parentTransform = null;
            return copy;
        }

        /// <summary>
        /// Searches the whole subtree depth-first by name; Unity's Find looks only at direct
        /// children unless given a path.
        /// </summary>
        public Transform Find(string childName) => gameObject.Tree().Skip(1).FirstOrDefault(g => g.name == childName)?.transform;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>Awake and OnEnable run when a live object gets it; Start and FixedUpdate on engine steps.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Wake()
        {
            Send("Awake");
            if (enabled) Send("OnEnable");
        }

        internal void Send(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try { method.Invoke(this, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>The stand-in's own clock: one step runs Start and FixedUpdate on live behaviours.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        internal static IEnumerable<T> Live<T>() => objects.ToList().SelectMany(g => g.components.OfType<T>());

        public static void Step()
        {
            foreach (var behaviour in Live<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in Live<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed && behaviour.enabled) behaviour.Send("FixedUpdate");
            }
            Time.fixedTime += Time.fixedDeltaTime;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 and read-only here; in Unity it defaults to 0.02 but can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float fixedTime { get; internal set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1E-05f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
    }

    /// <summary>An axis-aligned box around its object's position: the world geometry rays can hit.</summary>
    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            bool hit = false;
            foreach (var box in Engine.Live<BoxCollider>().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                Vector3 min = box.transform.position - box.size / 2, max = box.transform.position + box.size / 2;
                // With near starting at 0, a ray whose origin is inside a box hits it at distance
                // 0; Unity reports no hit for a collider the ray starts inside. Boxes here also
                // ignore the transform's scale and rotation.
                float near = 0, far = hit ? hitInfo.distance : maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(dir[i]) < 1E-06f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near > far) continue;
                hit = true;
                hitInfo = new RaycastHit { point = origin + dir * near, distance = near };
            }
            return hit;
        }
    }

    /// <summary>
    /// Reads the plain bundle format of this stand-in, one asset a line: "sprite NAME..." makes
    /// blank sprites; "model NAME TYPE..." starts a model with those components; "child NAME TYPE..."
    /// adds a child to the last model. Types are full names of engine or game components.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            GameObject model = null;
            foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n'))
            {
                var words = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#")) continue;
                if (words[0] == "sprite")
                {
                    bundle.assets.AddRange(words.Skip(1).Select(name => new Sprite { name = name, texture = new Texture2D { name = name } }));
                    continue;
                }
                var gameObject = new GameObject(words[1], false);
                foreach (var typeName in words.Skip(2)) gameObject.AddComponent(typeof(AssetBundle).Assembly.GetType(typeName, true));
                if (words[0] == "model") bundle.assets.Add(model = gameObject);
                else gameObject.transform.parent = model.transform;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(asset => asset.name == name);
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public string[] shaderKeywords = { "_EMISSION" };

        public Material() { }

        public Material(Material source) { name = source.name; shader = source.shader; shaderKeywords = source.shaderKeywords; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material { name = "Blank", shader = new Shader { name = "Standard" } };
        Material instanceMaterial;

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material => instanceMaterial ?? (instanceMaterial = new Material(sharedMaterial));
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float range = 10f;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools;
        List<string> playedStates;

        /// <summary>The states played on this animator, oldest first.</summary>
        public List<string> played => playedStates ?? (playedStates = new List<string>());

        public void SetBool(string name, bool value) => (bools ?? (bools = new Dictionary<string, bool>()))[name] = value;
        public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out var value) && value;
        /// <summary>
        /// Only records the state name; no animation runs, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) => played.Add(stateName);
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// Settable and true by default here; in Unity it is read-only and true only while a server
        /// runs.
        /// </summary>
        public static bool active { get; set; } = true;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        readonly TObject result;

        public AsyncOperationHandle(TObject result) { this.result = result; }

        public TObject WaitForCompletion() => result;
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    /// <summary>Holds the three game assets that the plug-in loads, built once as blank prefabs.</summary>
    public static class Addressables
    {
        static Dictionary<string, Object> assets;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => new AsyncOperationHandle<TObject>((TObject)(object)(assets ?? (assets = GameAssets()))[(string)key]);

        static Dictionary<string, Object> GameAssets()
        {
            var ghost = new GameObject("VoidMegaCrabDeathBombGhost", false);
            ghost.AddComponent<ShakeEmitter>();
            ghost.AddComponent<ProjectileGhostController>();
            foreach (var layer in new[] { "Vacuum Stars", "Vacuum Stars, Trails", "Vacuum Radial", "Vacuum Stars, Distortion", "Burst" })
            {
                new GameObject(layer, false).AddComponent<ParticleSystemRenderer>().transform.parent = ghost.transform;
            }
            new GameObject("Point Light", false).AddComponent<Light>().transform.parent = ghost.transform;
            return new Dictionary<string, Object>
            {
                ["RoR2/Base/Brother/BrotherDashEffect.prefab"] = new GameObject("BrotherDashEffect", false),
                ["RoR2/DLC1/VoidMegaCrab/VoidMegaCrabDeathBombGhost.prefab"] = ghost,
                ["RoR2/Base/Shaders/HGStandard.shader"] = new Shader { name = "HGStandard" },
            };
        }
    }
}

/// <summary>The sound engine's call: a sound device, so it only keeps what it was asked to play.</summary>
public static class AkSoundEngine
{
    public static readonly List<(uint eventID, GameObject gameObject, float time)> posted = new List<(uint, GameObject, float)>();

    /// <summary>
    /// Plays nothing and returns the event ID, whereas Wwise returns a playing ID.
    /// </summary>
    public static uint PostEvent(uint eventID, GameObject gameObject)
    {
        posted.Add((eventID, gameObject, Time.fixedTime));
        return eventID;
    }
}
