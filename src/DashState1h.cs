/*
 * Dash state that slides the character along the move direction captured on entry until an event
 * flag stops it, then hands off to a follow-up beam state. Each pending dash count blinks the body
 * 18 units backwards unless world geometry lies within that distance behind it. eventBehaviour's
 * dashCount and stopDash are reset on entry, and the virtual SetState picks the next state so
 * subclasses can redirect it.
 */
using DBZUtils;
using RoR2;
using UnityEngine;
using EntityStates;
using UnityEngine.AddressableAssets;

namespace Popo{
    class DashState1h : BaseDBZSkillState
    {
        private float duration = 1.8f;
        private Vector3 blinkVector = Vector3.zero;
        private float speedCoefficient = 400f;
        private bool wallBehind;

        protected virtual void PlayAnimation(){
            base.PlayAnimation("FullBody, Override", "Beam1h", "M2", duration);
        }

        public override void OnEnter(){
            base.OnEnter();
            skillBehaviour.aimRay = GetAimRay();
            AdjustModelForwardAimVector();

            if (animator){
                animator.SetBool("beamOver", false);
            }
            PlayAnimation();
            if (eventBehaviour){
                eventBehaviour.dashCount = 0;
                eventBehaviour.stopDash = false;
            }

            if (skillBehaviour && kiBehaviour){
                skillBehaviour.SetExecutableSkills(1);
                skillBehaviour.aimRay = GetAimRay();
                // Captured once, so later steering does not change the slide; if either behaviour
                // is missing it stays zero and the slide adds no motion.
                blinkVector = characterDirection.moveVector;
            }
        }

        protected virtual void SetState(){
            outer.SetNextState(new ChargeDashKamehameha());
        }

        public override void FixedUpdate(){
            base.FixedUpdate();
            if (eventBehaviour){
                if (eventBehaviour.dashCount > 0 && characterDirection){
                    // Only one queued dash is consumed per tick, so several queued dashes play out
                    // over several ticks.
                    eventBehaviour.dashCount--;
                    wallBehind = Physics.Raycast(characterBody.corePosition, -characterDirection.forward, out _, 18f, LayerIndex.world.mask);
                    AkSoundEngine.PostEvent(DBZUtils.Sounds.Play_DBZ_Common_Shunpo, gameObject);
                    EffectManager.SimpleEffect(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherDashEffect.prefab").WaitForCompletion(), characterBody.footPosition, Quaternion.identity, false);
                    // Sound and effect play on every instance, but only the authority moves the
                    // body.
                    if (!wallBehind && isAuthority){
                        TeleportHelper.TeleportBody(characterBody, characterBody.footPosition + -characterDirection.forward * 18);
                    }
                }

                if (!eventBehaviour.stopDash){
                    if (characterMotor && characterDirection){
                        characterMotor.velocity = Vector3.zero;
                        // Velocity is zeroed so only this motion applies. Example at a 0.02 s
                        // step: 400 × 0.02 = 8 units of root motion per tick per unit of move
                        // vector.
                        characterMotor.rootMotion += blinkVector * (speedCoefficient * Time.fixedDeltaTime);
                    }
                }
                else if (isAuthority){
                    SetState();
                }
            }
        }
    }
}
