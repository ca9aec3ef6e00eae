/*
 * Builds the getBlack effect from a cloned addressable prefab; CreatePrefabs must run before any
 * state spawns getBlackEffect.
 */
using BepInEx.Configuration;
using UnityEngine;
using DBZUtils;
using RoR2;
using UnityEngine.AddressableAssets;
using R2API;
using HG;
using RoR2.Projectile;

namespace Popo{
    class Prefabs
    {
        internal static GameObject getBlackEffect;

        internal static void CreatePrefabs() {
            getBlackEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidMegaCrab/VoidMegaCrabDeathBombGhost.prefab").WaitForCompletion(), "GetBlack", false);
            // Removing these components leaves an effect with no camera shake or projectile-ghost
            // control.
            GameObject.Destroy(getBlackEffect.GetComponent<ShakeEmitter>());
            GameObject.Destroy(getBlackEffect.GetComponent<ProjectileGhostController>());
            // The true argument includes inactive children, so disabled particle objects with
            // these four names are removed too.
            foreach (ParticleSystemRenderer particleSystemRenderer in getBlackEffect.GetComponentsInChildren<ParticleSystemRenderer>(true))
            {
                string name = particleSystemRenderer.name;
                if (name == "Vacuum Stars" || name == "Vacuum Stars, Trails" || name == "Vacuum Radial" || name == "Vacuum Stars, Distortion")
                {
                    GameObject.Destroy(particleSystemRenderer.gameObject);
                }
            }
            // Only the first Light found is moved and given the 99999 range.
            Light light = getBlackEffect.GetComponentInChildren<Light>();
            light.transform.position = new Vector3(0, 1, 0);
            light.range = 99999f;
            DBZUtils.Utils.RegisterEffect(getBlackEffect, 3f, "", true, true);
        }
    }
}
