/*
 * A ray blast that sends sixteen streaks from the left hand to a target and deals one server-side
 * hit, plus a projectile-absorbing pair. PopoSuccBehaviour, on a timer that shortens with level,
 * destroys one nearby enemy projectile per cycle and, on the server, launches a PopoSuccOrb from
 * its position towards its own body. When the orb arrives it adds ki to that body's KiBehaviour.
 */
using RoR2.Orbs;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using DBZUtils;
using RoR2.Projectile;
using System.Collections.Generic;

namespace Popo{

    class RayBlast : BaseKiBlastState
    {
        private int count = 16;

        public override void OnEnter(){
            chargeID = DBZUtils.Sounds.Play_DBZ_Common_RayBlast_Impact;
            fireID = 0;
            muzzleFlashPrefab = DBZUtils.Prefabs.KiBlastMuzzleFlashRed;
            muzzleString = "muzzleHandL";
            baseDamageCoefficient = 1.5f;
            base.OnEnter();
        }

        protected override void Fire(){
            if (target){
                // All sixteen effects share one origin and target; only the visual repeats, and
                // damage is applied once below.
                for (int i = 0; i < count; i++){
                    EffectData effectData = new EffectData{
                        origin = FindModelChild("muzzleHandL").position,
                        genericFloat = 0.35f,
                    };
                    effectData.SetHurtBoxReference(target);
                    EffectManager.SpawnEffect(DBZUtils.Prefabs.rayBlastEffect, effectData, true);
                }
                EffectData impactEffectData = new EffectData{
                    origin = target.GetComponent<CharacterBody>().corePosition,
                };
                impactEffectData.SetHurtBoxReference(target);
                EffectManager.SpawnEffect(DBZUtils.Prefabs.rayBlastImpactEffect, impactEffectData, false);

                HealthComponent healthComponent = target.GetComponent<HealthComponent>();
                if (healthComponent && healthComponent.body && NetworkServer.active){
                    // Damage scales with the SecondarySkillMagazine count clamped to 1..99, so
                    // having none still counts as one, and the proc coefficient is zero. Example:
                    // body damage 12 with 3 of the item gives 12 × 1.5 × 3 = 54; with none, 12 ×
                    // 1.5 × 1 = 18.
                    DamageInfo damageInfo = new DamageInfo{
                        attacker = gameObject,
                        inflictor = gameObject,
                        damage = characterBody.damage * baseDamageCoefficient * Mathf.Clamp(characterBody.inventory.GetItemCount(RoR2Content.Items.SecondarySkillMagazine), 1, 99), //want it to scale like this
                        procCoefficient = 0,
                        position = healthComponent.body.corePosition,
                        damageType = DamageType.Generic,
                        damageColorIndex = DamageColorIndex.Default,
                        rejected = false
                    };
                    healthComponent.TakeDamage(damageInfo);
                }
            }
        }
    }
    class PopoSuccOrb : Orb{
        public float speed;

        public override void Begin(){
            // Travel time is distance over speed: at 10 units and speed 25 it is 0.4 s, and the
            // effect is given that same duration.
            base.duration = base.distanceToTarget / speed;
            EffectData effectData = new EffectData{
                origin = origin,
                genericFloat = base.duration
            };
            effectData.SetHurtBoxReference(target);
            EffectManager.SpawnEffect(DBZUtils.Prefabs.popoSuccEffect, effectData, true);
        }

        public override void OnArrival(){
            if (target && target.healthComponent){
                // Ki is added only if the target's object has a KiBehaviour; without one, neither
                // ki nor sound is given.
                KiBehaviour kiBehaviour = target.healthComponent.gameObject.GetComponent<KiBehaviour>();
                if (kiBehaviour){
                    kiBehaviour.AddKi(0.05f);
                    AkSoundEngine.PostEvent(DBZUtils.Sounds.Play_DBZ_Common_Consume, target.healthComponent.gameObject);
                }
            }
        }
    }

    class PopoSuccBehaviour : MonoBehaviour
    {
        private CharacterBody body;
        private float stopwatch = 0;
        private float maxDistance = 10f;

        private float delay{
            get{
                // Level clamped to 1..30, divided by 6 and clamped to 1..5 gives a rate whose
                // inverse is the delay. Example: level 3 → 0.5 → 1 → 1 s; level 12 → 2 → 0.5 s;
                // level 30 or more → 5 → 0.2 s.
                return 1 / Mathf.Clamp(Mathf.Clamp((body) ? body.level : 1, 1, 30) / 6f, 1, 5);
            }
        }

        private void OnEnable(){
            body = GetComponent<CharacterBody>();
        }

        private void FixedUpdate(){
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= delay){
                Vector3 position = body ? body.corePosition : transform.position;
                TeamIndex teamIndex = body ? body.teamComponent.teamIndex : TeamIndex.Player;
                List<ProjectileController> list = InstanceTracker.GetInstancesList<ProjectileController>();
                List<ProjectileController> nearbyProjectiles = new List<ProjectileController>();
                int count = list.Count;
                for (int i = 0; i < count; i++){
                    ProjectileController projectileController = list[i];
                    // Projectiles marked cannotBeDeleted, those on this body's team, and those
                    // beyond 10 units are skipped.
                    if (!projectileController.cannotBeDeleted && projectileController.teamFilter.teamIndex != teamIndex && Vector3.Distance(projectileController.transform.position, position) <= maxDistance){
                        nearbyProjectiles.Add(projectileController);
                    }
                }

                int j = 0;
                int nearbyCount = nearbyProjectiles.Count;
                while (j < nearbyCount){
                    ProjectileController nearbyProjectile = nearbyProjectiles[j];
                    if (nearbyProjectile){
                        // The timer resets only when a projectile is taken, so with none in range
                        // the scan repeats every tick until one appears.
                        stopwatch = 0;
                        if (NetworkServer.active){
                            PopoSuccOrb popoSuccOrb = new PopoSuccOrb{
                                origin = nearbyProjectile.transform.position,
                                target = body ? body.mainHurtBox : null,
                                speed = 25f,
                            };
                            OrbManager.instance.AddOrb(popoSuccOrb);
                        }
                        // The projectile is destroyed wherever this runs, while the orb is created
                        // only on the server; the break limits each cycle to one projectile.
                        Destroy(nearbyProjectile.gameObject);
                        break;
                    }
                    j++;
                }
            }
        }
    }
}
