/*
 * Charge and fire beam states that follow the one-handed dash: the charge state keeps the current
 * animation, raises chargeOver when it exits, and moves on to a fire state using the one-handed
 * muzzle and a 2-unit beam radius.
 */
using RoR2;
using DBZUtils;

namespace Popo{
    class ChargeDashKamehameha : BaseKamehamehaState
    {
        public override void OnEnter(){
            damageCoefficient = 0.9f;
            base.OnEnter();
            animator.SetBool("chargeOver", false);
        }

        public override void OnExit(){
            base.OnExit();
            animator.SetBool("chargeOver", true);
        }

        protected override void SetState(){
            outer.SetNextState(new FireDashKamehameha());
        }

        protected override void PlayAnimation(){ //dont play the regular animation
        }
    }

    class FireDashKamehameha : KamehamehaFireState
    {
        public override void OnEnter(){
            beamMuzzle = "beamMuzzle1h";
            beamRadius = 2f;
            base.OnEnter();
        }
    }
}
