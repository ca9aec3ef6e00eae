/*
 * Spawns bodies by survivor name token and fires either the secondary or the skill-switch slot.
 * Animation events are driven by setting AnimationEventBehaviour flags before stepping time. Each
 * test then reads the NoMovement state machine, body positions, health, or the effects and sounds
 * recorded by EffectManager and AkSoundEngine. SwitchSkill picks the second secondary definition
 * listed by SkillSwitchBehaviour.
 */
using System.Linq;
using DBZUtils;
using Popo;
using RoR2;
using UnityEngine;
using Xunit;

/// <summary>Each skill fired from its slot on a body spawned from the registered survivor.</summary>
public class SkillTests : GameTest
{
    static Transform Model(GameObject body) => body.GetComponent<ModelLocator>().modelTransform;
    static AnimationEventBehaviour Events(GameObject body) => Model(body).GetComponent<AnimationEventBehaviour>();
    static GenericSkill Secondary(GameObject body) => body.GetComponent<SkillLocator>().secondary;

    /// <summary>
    /// Steps once before firing so the body is ready, then once after so callers see the state the
    /// secondary entered.
    /// </summary>
    GameObject SpawnUsingSecondary(string nameToken)
    {
        var body = Spawn(nameToken, Vector3.zero);
        Step(0.02);
        Assert.True(Secondary(body).ExecuteIfReady());
        Step(0.02);
        return body;
    }

    [Fact]
    public void DashOneHandedKamehamehaDashesBlinksBackUnlessAWallIsThereThenChargesAndFires()
    {
        var open = Spawn("POPO_NAME", Vector3.zero);
        var walled = Spawn("POPO_NAME", new Vector3(50, 0, 0));
        var enemy = Spawn("POPO_NAME", new Vector3(0, 0, 100), TeamIndex.Monster);
        // Placed on the world layer, it spans x 48 to 52 and z −25 to 5. That puts it right behind
        // the walled body at x 50 and far from the open one.
        var wall = Made(new GameObject("Wall") { layer = LayerIndex.world.intVal }).AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(50, 0, -10);
        wall.size = new Vector3(4, 4, 30);
        var bodies = new[] { open, walled };
        // Forward input sets the dash direction; after 0.06 the open body has moved 8 along z.
        foreach (var body in bodies) body.GetComponent<InputBankTest>().moveVector = Vector3.forward;
        Step(0.02);
        Assert.All(bodies, body => Assert.True(Secondary(body).ExecuteIfReady()));
        Step(0.04);
        Assert.IsType<DashState1h>(Machine(open, "NoMovement").state);
        Assert.Equal(new Vector3(0, 0, 8), open.transform.position);

        // Both bodies get one dash event. Only the walled body has the wall behind it, and the
        // test expects the two to end 18 apart on z, with the open body's counter consumed.
        foreach (var body in bodies) Events(body).dashCount = 1;
        Step(0.02);
        Assert.Equal(18f, walled.transform.position.z - open.transform.position.z, 3);
        Assert.Equal(0, Events(open).dashCount);

        // Without authority, the walled body ignores stopDash and keeps dashing. The open body
        // moves to charging with chargeOver still false and the enemy untouched at 110.
        walled.GetComponent<CharacterBody>().hasEffectiveAuthority = false;
        foreach (var body in bodies) Events(body).stopDash = true;
        Step(0.04);
        var animator = Model(open).GetComponent<Animator>();
        Assert.IsType<ChargeDashKamehameha>(Machine(open, "NoMovement").state);
        Assert.IsType<DashState1h>(Machine(walled, "NoMovement").state);
        Assert.False(animator.GetBool("chargeOver"));
        var health = enemy.GetComponent<HealthComponent>();
        Assert.Equal(110f, health.health);

        // After the charge, the fire state uses the one-hand muzzle with radius 2. It has dealt
        // 0.9 × 12 = 10.8, leaving 99.2.
        Step(1.02);
        var fire = Assert.IsType<FireDashKamehameha>(Machine(open, "NoMovement").state);
        Assert.Equal(("beamMuzzle1h", 2f), (fire.beamMuzzle, fire.beamRadius));
        Assert.True(animator.GetBool("chargeOver"));
        Assert.Equal(110f - 0.9f * 12f, health.health, 3);
    }

    [Fact]
    public void DashDualKamehamehaHandsOnToItsFireStateOnTheNextStateEvent()
    {
        var body = SpawnUsingSecondary("POPO2_NAME");
        Assert.IsType<DashState2h>(Machine(body, "NoMovement").state);

        // The fire state clears the nextState flag it consumes and carries a damage coefficient of
        // 0.9.
        Events(body).nextState = true;
        Step(0.04);
        Assert.False(Events(body).nextState);
        var fire = Assert.IsType<DashDealKamehamehaFireState>(Machine(body, "NoMovement").state);
        Assert.Equal(0.9f, fire.damageCoefficient);
    }

    [Fact]
    public void FinalDualKamehamehaFlashesBothHandsAndPlaysTheChargeSoundTwiceOnEveryChargeEvent()
    {
        var body = SpawnUsingSecondary("SWOLO_NAME");
        Assert.IsType<FinalDualKamehameha>(Machine(body, "NoMovement").state);
        Assert.Empty(AkSoundEngine.posted);
        Assert.Empty(EffectManager.played);

        // The recorders are cleared per event so each pass checks one charge. Each pass expects
        // two cyan flashes, right hand then left, and one sound at once, with a second sound only
        // after 0.04 more.
        for (int chargeEvent = 0; chargeEvent < 2; chargeEvent++)
        {
            EffectManager.played.Clear();
            AkSoundEngine.posted.Clear();
            Events(body).charge = true;
            Step(0.02);
            Assert.Equal(new[] { "muzzleHandR", "muzzleHandL" }, EffectManager.played.Where(e => e.effectPrefab == DBZUtils.Prefabs.chargeFXCyan).Select(e => e.muzzleName));
            Assert.Single(AkSoundEngine.posted);
            Step(0.02);
            Assert.Single(AkSoundEngine.posted);
            Step(0.02);
            Assert.Equal(2, AkSoundEngine.posted.Count);
            Step(0.04);
        }
    }

    [Fact]
    public void BeastKamehamehaKeepsChargingWhenTheButtonIsReleased()
    {
        var body = Spawn("SWOLOSSJB_NAME", Vector3.zero);
        var bank = body.GetComponent<InputBankTest>();
        Step(0.02);
        // The button is held when firing and released after; 0.5 later the state is unchanged.
        bank.skill2.down = true;
        Assert.True(Secondary(body).ExecuteIfReady());
        Step(0.02);
        bank.skill2.down = false;
        Step(0.5);
        Assert.IsType<BeastKamehameha>(Machine(body, "NoMovement").state);
    }

    /// <summary>
    /// Single throws unless exactly one GenericSkill on the body holds that definition.
    /// </summary>
    static GenericSkill SwitchSkill(GameObject body) => body.GetComponents<GenericSkill>().Single(s => s.skillDef == body.GetComponent<SkillSwitchBehaviour>().secondarySkillDefList[1]);

    [Fact]
    public void KiBlastAlternatesRightAndLeftHand()
    {
        var body = Spawn("POPO_NAME", Vector3.zero);
        Step(0.02);
        // Two shots from the switch slot must play their animation and muzzle right hand first,
        // then left.
        for (int shot = 0; shot < 2; shot++)
        {
            Assert.True(SwitchSkill(body).ExecuteIfReady());
            Step(0.02);
        }
        Assert.Equal(new[] { "KiBlastR", "KiBlastL" }, Model(body).GetComponent<Animator>().played);
        Assert.Equal(new[] { "muzzleHandR", "muzzleHandL" }, EffectManager.played.Select(e => e.muzzleName));
    }

    [Fact]
    public void RayBlastStrikesTheLockedEnemyByBackupMagazinesOnTheServerOnly()
    {
        var body = Spawn("SWOLOSSJB_NAME", Vector3.zero);
        // Reads the locked target before firing and returns its health loss, or 0 when there is no
        // target. It clears recorded effects so counts cover one shot only.
        float Fire()
        {
            EffectManager.played.Clear();
            var target = body.GetComponent<DBZAimIndicator>().target;
            float before = target ? target.healthComponent.health : 0;
            Assert.True(SwitchSkill(body).ExecuteIfReady());
            Step(0.02);
            return target ? before - target.healthComponent.health : 0;
        }
        int Spawned(GameObject prefab) => EffectManager.played.Count(e => e.effectPrefab == prefab);

        Step(0.02);
        Fire();
        // With no enemy to lock, firing spawns neither a ray effect nor an impact effect.
        Assert.Equal(0, Spawned(DBZUtils.Prefabs.rayBlastEffect) + Spawned(DBZUtils.Prefabs.rayBlastImpactEffect));

        Spawn("POPO_NAME", new Vector3(0, 1, 20), TeamIndex.Monster);
        Step(0.02);
        // One strike deals 24 × 1.5 = 36. Three Backup Magazines triple it to 108, with 16 ray
        // effects and one impact in that shot.
        Assert.Equal(24f * 1.5f, Fire(), 3);
        body.GetComponent<Inventory>().GiveItem(RoR2Content.Items.SecondarySkillMagazine, 3);
        Assert.Equal(24f * 1.5f * 3, Fire(), 3);
        Assert.Equal((16, 1), (Spawned(DBZUtils.Prefabs.rayBlastEffect), Spawned(DBZUtils.Prefabs.rayBlastImpactEffect)));
        // With the server inactive the shot deals nothing. The finally block restores the flag so
        // later tests run as server.
        UnityEngine.Networking.NetworkServer.active = false;
        try { Assert.Equal(0f, Fire()); }
        finally { UnityEngine.Networking.NetworkServer.active = true; }
    }

    [Fact]
    public void TheSecondFormStartsInGetBlackWhichFlashesOnceAfterItsDuration()
    {
        var body = Spawn("POPO2_NAME", Vector3.zero);
        var animator = Model(body).GetComponent<Animator>();
        // Preset to true so the test can see GetBlack clear it on entry.
        animator.SetBool("beamOver", true);
        Step(0.02);
        Assert.IsType<GetBlack>(Machine(body, "NoMovement").state);
        // The second form has no CharacterModel, and every skinned mesh uses HGStandard with no
        // shader keywords.
        Assert.Null(Model(body).GetComponent<CharacterModel>());
        Assert.All(Model(body).GetComponentsInChildren<SkinnedMeshRenderer>(), mesh => Assert.Equal(("HGStandard", null), (mesh.material.shader.name, mesh.material.shaderKeywords)));
        Assert.False(animator.GetBool("beamOver"));

        // No flash by 0.68 total. beamOver is set again by 0.72, and the single flash on the left
        // hand follows within 0.2.
        Step(0.66);
        Assert.Empty(EffectManager.played);
        Step(0.04);
        Assert.True(animator.GetBool("beamOver"));
        Step(0.2);
        var flash = Assert.Single(EffectManager.played);
        Assert.Equal((Popo.Prefabs.getBlackEffect, "muzzleHandL"), (flash.effectPrefab, flash.muzzleName));
    }

    [Fact]
    public void TheBaseFormStartsNoGetBlack()
    {
        var body = Spawn("POPO_NAME", Vector3.zero);
        // The base body idles on NoMovement and keeps its CharacterModel.
        Step(0.02);
        Assert.IsType<EntityStates.Idle>(Machine(body, "NoMovement").state);
        Assert.NotNull(Model(body).GetComponent<CharacterModel>());
    }
}
