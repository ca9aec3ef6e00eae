/*
 * Ki blast that alternates between the right and left hand on each use.
 */
using UnityEngine.Networking;
using UnityEngine;
using DBZUtils;
using RoR2;
using R2API.Utils;
using R2API.Networking;
using R2API.Networking.Interfaces;

namespace Popo{
    class KiBlast : BaseKiBlastState
    {
        /// <summary>
        /// Static, so the alternation is shared by every KiBlast instance; the first use flips
        /// false to true and fires from the right hand.
        /// </summary>
        private static bool rightHand;

        public override void OnEnter(){
            rightHand = !rightHand;
            if (rightHand){
                animName = "KiBlastR";
                muzzleString = "muzzleHandR";
            }
            else{
                animName = "KiBlastL";
                muzzleString = "muzzleHandL";
            }
            base.OnEnter();
        }
    }
}
