/*
 * Checks the passive by spawning a body, placing bare projectiles around it and stepping time to
 * see which projectiles vanish, when they vanish, and when ki arrives afterwards.
 */
using DBZUtils;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

/// <summary>Energy Absorption on a spawned body.</summary>
public class PassiveTests : GameTest
{
    /// <summary>
    /// Builds only what the passive reads: a position, a TeamFilter team and a ProjectileController
    /// whose cannotBeDeleted flag can be set.
    /// </summary>
    ProjectileController Projectile(Vector3 position, TeamIndex team, bool cannotBeDeleted = false)
    {
        var projectile = Made(new GameObject("Projectile"));
        projectile.transform.position = position;
        projectile.AddComponent<TeamFilter>().teamIndex = team;
        var controller = projectile.AddComponent<ProjectileController>();
        controller.cannotBeDeleted = cannotBeDeleted;
        return controller;
    }

    [Fact]
    public void AnEnemyProjectileNearbyIsAbsorbedAfterTheIntervalAndItsOrbGivesKi()
    {
        var ki = Spawn("POPO_NAME", Vector3.zero).GetComponent<KiBehaviour>();
        var projectile = Projectile(new Vector3(5, 0, 0), TeamIndex.Monster);
        // Still present after 0.96 but gone by 1.02, so the absorb interval at level 1 ends
        // between those two times.
        Step(0.96);
        Assert.True(projectile);
        Step(0.06);
        Assert.False(projectile);
        Assert.Contains(EffectManager.played, e => e.effectPrefab == DBZUtils.Prefabs.popoSuccEffect);
        // Ki lags the deletion: it is still 0 after a further 0.18 and reaches 0.05 after 0.24.
        Step(0.18);
        Assert.Equal(0f, ki.kiValue);
        Step(0.06);
        Assert.Equal(0.05f, ki.kiValue, 5);
    }

    [Fact]
    public void OnlyOneDeletableEnemyProjectileInRangeGoesEachIntervalWhichShortensWithLevel()
    {
        Spawn("POPO_NAME", Vector3.zero);
        // Each of these is spared for one reason: it is friendly, it cannot be deleted, or it sits
        // at 10.5, beyond the distances of 4 and 5 that do get absorbed.
        var spared = new[] { Projectile(new Vector3(3, 0, 0), TeamIndex.Player), Projectile(new Vector3(0, 0, 3), TeamIndex.Monster, true), Projectile(new Vector3(10.5f, 0, 0), TeamIndex.Monster) };
        var first = Projectile(new Vector3(0, 0, -4), TeamIndex.Monster);
        var second = Projectile(new Vector3(-4, 0, 0), TeamIndex.Monster);
        Step(1.02);
        // Exactly one of the two in-range projectiles goes per interval.
        Assert.NotEqual((bool)first, (bool)second);
        Step(1.04);
        Assert.False(first || second);
        Assert.All(spared, projectile => Assert.True(projectile));

        // This body is far from the first, so its range holds only the new projectile; level 12
        // moves the deadline to between 0.46 and 0.52.
        Spawn("POPO_NAME", new Vector3(1000, 0, 0)).GetComponent<CharacterBody>().level = 12;
        var leveled = Projectile(new Vector3(1005, 0, 0), TeamIndex.Monster);
        Step(0.46);
        Assert.True(leveled);
        Step(0.06);
        Assert.False(leveled);
    }
}
