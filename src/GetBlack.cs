/*
 * Transformation state that plays a looping full-body animation, removes the model's
 * CharacterModel and switches every skinned mesh to a loaded shader. After 0.7 s it ends the beam
 * pose and plays the getBlack effect at the left hand once, guarded by gotBlack.
 */
using RoR2;
using UnityEngine;
using DBZUtils;
using System;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;

namespace Popo{
    class GetBlack : BaseDBZSkillState
    {
        private float duration = 0.7f;
        private bool gotBlack;

        public override void OnEnter(){
            base.OnEnter();
            animator.SetBool("beamOver", false);
            base.PlayAnimation("FullBody, Override", "Loop 0");
            UnityEngine.Object.Destroy(GetModelTransform().GetComponent<CharacterModel>());
            SkinnedMeshRenderer[] skinnedMeshRenderers = GetModelTransform().GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < skinnedMeshRenderers.Length; i++){
                // Reading .material gives each renderer its own material instance, so the shader
                // change and cleared keywords do not touch the shared asset.
                skinnedMeshRenderers[i].material.shader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
                skinnedMeshRenderers[i].material.shaderKeywords = null;
            }
        }

        public override void FixedUpdate(){
            base.FixedUpdate();
            if (fixedAge >= duration && !gotBlack){
                animator.SetBool("beamOver", true);
                EffectManager.SimpleMuzzleFlash(Prefabs.getBlackEffect, gameObject, "muzzleHandL", false);
                gotBlack = true;
            }
        }
    }
}
