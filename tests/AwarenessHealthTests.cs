/*
 * Checks how Awareness picks and keeps targets, and Health's rules for damage, healing,
 * regeneration and revive. The Awareness tests place Enemy bodies at chosen distances and read
 * currentTarget and the range flags after one frame. The Health tests call its methods directly
 * and advance time only to see regeneration or the hit flag expire.
 */
using System;
using System.IO;
using PririLio.Core;
using UnityEngine;
using Xunit;

/// <summary>Awareness picking and keeping targets, and Health's rules.</summary>
public class AwarenessHealthTests : SceneTest
{
    /// <summary>
    /// A Player-tagged watcher at the origin that considers only bodies carrying one of the given
    /// tags.
    /// </summary>
    static Awareness Watcher(params string[] tags)
    {
        Awareness awareness = Make("Watcher", Vector3.zero, "Player").AddComponent<Awareness>();
        awareness.targetTags = tags;
        return awareness;
    }

    [Fact]
    public void Awareness_takes_the_nearest_seen_enemy_and_allows_melee_or_ranged_by_its_distance()
    {
        Awareness awareness = Watcher("Enemy");
        Health near = Body("Enemy", new Vector3(0, 0, 2)), far = Body("Enemy", new Vector3(10, 0, 0));
        // A dead enemy at distance 1, nearer than both living ones, must not be chosen.
        Body("Enemy", new Vector3(-1, 0, 0)).takeDamage(500);
        Run(Step);
        Assert.Same(near.gameObject, awareness.currentTarget);
        Assert.True(awareness.targetFound && awareness.canMeleeAttack && !awareness.canRangedAttack);

        // Once the nearest enemy is moved to 60, the enemy at 10 becomes the target, in ranged
        // reach but not in melee reach.
        near.transform.position = new Vector3(0, 0, 60);
        Run(Step);
        Assert.Same(far.gameObject, awareness.currentTarget);
        Assert.True(awareness.canRangedAttack && !awareness.canMeleeAttack);
        Assert.Equal(10, awareness.distanceToTarget, 3);

        // A wall between the watcher and the target at (10, 0, 0) blocks sight, so the target is
        // dropped.
        Make("Wall", new Vector3(5, 0, 0)).AddComponent<BoxCollider>();
        Run(Step);
        Assert.Null(awareness.currentTarget);
        Assert.False(awareness.targetFound || awareness.canRangedAttack);
    }

    [Fact]
    public void Awareness_keeps_a_target_that_walks_past_shoot_range_in_sight_but_allows_no_attack()
    {
        Awareness awareness = Watcher("Enemy");
        Health enemy = Body("Enemy", new Vector3(0, 0, 8));
        Run(Step);
        Assert.True(awareness.targetFound && awareness.canRangedAttack);

        // At 35 the enemy is still kept as currentTarget, but targetFound and both attack flags
        // clear.
        enemy.transform.position = new Vector3(0, 0, 35);
        Run(Step);
        Assert.Same(enemy.gameObject, awareness.currentTarget);
        Assert.False(awareness.targetFound || awareness.canRangedAttack || awareness.canMeleeAttack);
    }

    [Theory]
    [InlineData("NearestDistance", "A")]
    [InlineData("HighestPriorityWeight", "B")]
    [InlineData("LowestPriorityWeight", "C")]
    [InlineData("HighestHealth", "C")]
    [InlineData("LowestHealth", "B")]
    [InlineData("HighestArmor", "C")]
    [InlineData("LowestArmor", "B")]
    [InlineData("CharacterClass", "B")]
    public void Awareness_picks_its_target_by_each_rule(string rule, string expected)
    {
        Awareness awareness = Watcher("Enemy");
        awareness.targetingMode = rule;
        // Enemy A is nearest; B has the highest weight, the lowest health, the lowest armor and
        // the Medic class; C has the lowest weight, the highest health and the highest armor, so
        // each rule singles out one member of the table.
        awareness.activeCharacterClass = "Medic";
        (string name, float distance, float weight, float health, float armor, string charClass)[] enemies =
        {
            ("A", 5, 0.5f, 60, 2, "Assault"), ("B", 10, 0.9f, 30, 0, "Medic"), ("C", 15, 0.1f, 90, 6, "Sniper"),
        };
        foreach (var e in enemies)
        {
            Health body = Body("Enemy", new Vector3(0, 0, e.distance), e.armor);
            body.name = e.name;
            body.health = e.health;
            body.gameObject.AddComponent<AssignWeight>().priorityWeight = e.weight;
            body.gameObject.AddComponent<Identity>().charClass = e.charClass;
        }
        Run(Step);

        Assert.Equal(expected, awareness.currentTarget.name);
    }

    [Fact]
    public void Awareness_falls_back_to_nearest_without_weights_and_ignores_what_is_out_of_sight()
    {
        Awareness awareness = Watcher("Enemy", "Monster");
        // No body has an AssignWeight, so this mode falls back to the nearest body, the Monster at
        // 20, ahead of the Enemies at 25 and 45.
        awareness.targetingMode = "HighestPriorityWeight";
        Body("Monster", new Vector3(0, 0, 20));
        Body("Enemy", new Vector3(0, 0, 25));
        Body("Enemy", new Vector3(0, 0, 45));
        Run(Step);
        Assert.Equal("Monster", awareness.currentTarget.name);

        // With a sight range of 10 all three bodies are out of sight.
        awareness.sightRange = 10;
        Run(Step);
        Assert.Null(awareness.currentTarget);
    }

    [Fact]
    public void Health_takes_damage_less_armor_and_regenerates_up_to_its_starting_health()
    {
        Health health = Body("Player", Vector3.zero, armor: 5);
        health.healthRegenRate = 2;
        Run(Step);

        // Armor 5 cuts 15 to 10 and 3 to -2; lastDamage records the -2 while health stays at 90,
        // so a negative result does not heal.
        health.takeDamage(15);
        health.takeDamage(3);
        Assert.Equal(90, health.health);
        Assert.Equal(-2, health.lastDamage);
        // At regen rate 2, after 2.5 seconds health reads 94, and four more seconds bring it to
        // the cap of 100, its starting health.
        Run(2.5f);
        Assert.Equal(94, health.health);
        Run(4);
        Assert.Equal(100, health.health);
    }

    [Fact]
    public void Health_god_mode_death_heal_and_revive()
    {
        Health health = Body("Player", Vector3.zero);
        health.godMode = true;
        Run(Step);

        health.takeDamage(500);
        Assert.Equal(100, health.health);
        health.godMode = false;
        // Healing stops at 100; once the body is dead at -50, healing is ignored and the
        // percentage reads 0, and revive restores full health.
        health.takeDamage(60);
        health.healHealth(100);
        Assert.Equal(100, health.health);
        health.takeDamage(150);
        Assert.False(health.alive);
        health.healHealth(10);
        Assert.Equal(-50, health.health);
        Assert.Equal(0, health.getHealthPercentage());
        health.revive();
        Assert.True(health.alive);
        Assert.Equal(100, health.health);
    }

    [Fact]
    public void Health_percentage_and_the_hit_flag_that_clears_when_read_or_after_two_seconds()
    {
        Health health = Body("Player", Vector3.zero);
        Run(Step);

        // resetHealth(50) sets a new full value, so 12.5 damage leaves 37.5, which is 75 percent.
        health.resetHealth(50);
        health.takeDamage(12.5f);
        Assert.Equal(75, health.getHealthPercentage());
        // The hit flag clears on its first read; after a later hit it clears on its own after two
        // seconds.
        Assert.True(health.checkIfReceivingDamage());
        Assert.False(health.checkIfReceivingDamage());

        health.takeDamage(1);
        Run(2.1f);
        Assert.False(health.isTakingDamage);
    }
}
