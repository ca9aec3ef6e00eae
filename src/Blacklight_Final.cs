/*
 * Two beam skill states: a dual beam that swaps the base charge visuals and sound for its own
 * per-hand timing, and a charge state whose button check never reports a release.
 */
using DBZUtils;
using UnityEngine;
using RoR2;
using EntityStates;
using UnityEngine.Networking;

namespace Popo{
    class FinalDualKamehameha : DualKamehamehaBaseState{
        private bool canPlay;
        private float stopwatch;

        protected override void PlayChargeVFX(){
        }

        protected override void PlaySound(){
        }

        public override void OnEnter(){
            // Assigned before base.OnEnter so the value is already in place when the base state
            // runs.
            baseDamageCoefficient = 0.8f;
            base.OnEnter();
        }

        public override void FixedUpdate(){
            base.FixedUpdate();
            // The flag is cleared as soon as it is seen, so each raised flag starts one flash pair
            // and one sound; the right-hand flash is placed on this body and the left-hand one on
            // skillBehaviour's object.
            if (eventBehaviour && eventBehaviour.charge){
                eventBehaviour.charge = false;
                canPlay = true;
                stopwatch = 0;
                EffectManager.SimpleMuzzleFlash(DBZUtils.Prefabs.chargeFXCyan, gameObject, "muzzleHandR", false);
                EffectManager.SimpleMuzzleFlash(DBZUtils.Prefabs.chargeFXCyan, skillBehaviour.gameObject, "muzzleHandL", false);
                AkSoundEngine.PostEvent(chargeSFX, gameObject);
            }

            // After 0.05 s the charge sound is posted a second time, and canPlay is cleared so it
            // plays only once.
            if (canPlay){
                stopwatch += Time.fixedDeltaTime;
                if (stopwatch >= 0.05f){ //interval between hands
                    canPlay = false;
                    AkSoundEngine.PostEvent(chargeSFX, gameObject);
                }
            }
        }
    }

    class BeastKamehameha : Kamehameha100XChargeState
    {
        protected override bool ButtonReleased(){ 
            return false;
        }
    }
}
