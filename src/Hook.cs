using RoR2;

namespace Popo{
    /// <summary>
    /// Game hooks, installed once every survivor and its catalog entry exists.
    /// </summary>
    class Hook
    {
        internal static void Hooks(){
            CharacterBody.onBodyStartGlobal += CharacterBody_onBodyStartGlobal;
        }

        /// <summary>
        /// The 2nd Form, Popo's first transformation, starts in the GetBlack transformation. Only
        /// the authority sets the state.
        /// </summary>
        private static void CharacterBody_onBodyStartGlobal(CharacterBody body){
            if (body.baseNameToken == MainPlugin.SURVIVOR2NAMEKEY + "_NAME" && body.hasEffectiveAuthority){
                EntityStateMachine.FindByCustomName(body.gameObject, "NoMovement").SetNextState(new GetBlack());
            }
        }
    }
}
