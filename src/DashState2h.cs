/*
 * Two-handed dash variant that moves to a dual beam fire state either when the base dash stops or
 * as soon as the nextState flag is raised.
 */
using DBZUtils;
using UnityEngine;

namespace Popo{
    class DashState2h : DashState1h
    {
        public override void FixedUpdate(){
            base.FixedUpdate();
            if (eventBehaviour && eventBehaviour.nextState){
                eventBehaviour.nextState = false;
                
                if (isAuthority){
                    SetState();
                }
            }
        }

        protected override void SetState(){
            outer.SetNextState(new DashDealKamehamehaFireState());
        }
    }

    class DashDealKamehamehaFireState : DualKamehamehaFireState{
        public override void OnEnter(){
            // Set before base.OnEnter so the base fire state starts with it.
            damageCoefficient = 0.9f;
            base.OnEnter();
        }
    }
}
