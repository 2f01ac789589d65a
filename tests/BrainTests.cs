/*
 * Drives the two brains and the cover extension through whole scenarios: Brain_StandardCombatAI on
 * soldiers, Brain_SimpleTurretAI on a turret, and sAI_CoverBehavior on a BrainBase body. Each test
 * sets positions and options, advances time, then asserts on positions, attack flags, health or
 * the MovementMotor's destination. Together they cover chasing, shooting, melee, help calls,
 * evasion, death, revive and cover seeking. The cover tests place HidingPlace markers or walls and
 * check where the body heads and arrives.
 */
using System;
using System.IO;
using PririLio.Core;
using PririLio.Extensions.CoverSystem;
using UnityEngine;
using Xunit;

/// <summary>The two brains joining the modules, and the cover extension on top of them.</summary>
public class BrainTests : SceneTest
{
    [Fact]
    public void Combat_brain_brings_every_module_it_needs_and_runs()
    {
        GameObject ai = Make("AI", Vector3.zero);
        // Adding only the brain must bring in every module checked below, and running five seconds
        // shows the assembled set runs without throwing.
        ai.AddComponent<Brain_StandardCombatAI>();
        ai.AddComponent<CapsuleCollider>();
        ai.AddComponent<Rigidbody>();

        Assert.NotNull(ai.GetComponent<AssignWeight>());
        Assert.NotNull(ai.GetComponent<NavMeshAgent>());
        Assert.NotNull(ai.GetComponent<MovementMotor>());
        Assert.NotNull(ai.GetComponent<DeathEffectsBasic>());
        Assert.NotNull(ai.GetComponent<Awareness>());
        Assert.NotNull(ai.GetComponent<AttackBase>());
        Assert.NotNull(ai.GetComponent<PatrolAndWander>());
        Assert.NotNull(ai.GetComponent<Health>());
        Assert.NotNull(ai.GetComponent<RangedAttackBasic>());
        Assert.NotNull(ai.GetComponent<AISignalReceiver>());
        Assert.NotNull(ai.GetComponent<Identity>());
        Assert.NotNull(ai.GetComponent<AudioSource>());
        Assert.NotNull(ai.GetComponent<MeleeAttackBasic>());
        Assert.NotNull(ai.GetComponent<BrainBase>());
        Run(5);
    }

    [Fact]
    public void Combat_brain_chases_a_seen_enemy_into_shoot_range_then_stands_and_shoots()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        // The enemy starts at 35, in sight but past shooting range, so the soldier first chases
        // it.
        Health enemy = Body("Enemy", new Vector3(0, 0, 35));
        Run(1);
        Assert.True(ai.GetComponent<Brain_StandardCombatAI>().isChasing);

        // Once shooting, the soldier stands between 4.5 and 6 along z and must hold there for the
        // next three seconds.
        Run(3.5f);
        Assert.True(ai.GetComponent<AttackBase>().isRangedAttack);
        Assert.InRange(ai.transform.position.z, 4.5f, 6);
        Run(3);
        Assert.InRange(ai.transform.position.z, 4.5f, 6);
        Assert.True(enemy.health < 100);
    }

    [Fact]
    public void Combat_brain_queues_one_ranged_attack_so_none_starts_after_its_target_has_gone()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        Health enemy = Body("Enemy", new Vector3(0, 0, 10));
        AttackBase attack = ai.GetComponent<AttackBase>();
        // Steps frame by frame until a ranged attack starts, for at most 50 frames.
        for (int frame = 0; frame < 50 && !attack.isRangedAttack; frame++) Run(Step);

        // Moving the enemy far away must end the attack by the next frame, and no queued attack
        // may start again in the 15 frames after that.
        enemy.transform.position = new Vector3(0, 0, 100);
        for (int frame = 0; frame < 15; frame++)
        {
            Run(Step);
            Assert.False(attack.isRangedAttack);
        }
    }

    [Fact]
    public void Combat_brain_chasing_an_enemy_follows_it_when_it_moves()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        Health enemy = Body("Enemy", new Vector3(0, 0, 35));
        Run(1);

        // The enemy jumps to (-34, 0, 0); six seconds later the soldier must have followed it to
        // within 30.
        enemy.transform.position = new Vector3(-34, 0, 0);
        Run(6);
        Assert.True(Vector3.Distance(ai.transform.position, enemy.transform.position) <= 30, ai.transform.position.ToString());
    }

    [Fact]
    public void Combat_brain_melees_an_enemy_in_melee_range()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        Health enemy = Body("Enemy", new Vector3(0, 0, 2));
        Run(4);

        Assert.True(ai.GetComponent<AttackBase>().isMeleeAttack);
        Assert.False(ai.GetComponent<AttackBase>().isRangedAttack);
        // Remainder 10 modulo 15 means a whole number of 15-point hits from 100, such as 85 or 70.
        Assert.True(enemy.health <= 85 && enemy.health % 15 == 10, "health " + enemy.health);
    }

    [Fact]
    public void Combat_brain_answers_a_help_call_once_by_moving_to_the_sent_destination()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        Run(Step);

        // The destination is set before the help message, so the answer has somewhere to go.
        ai.GetComponent<AISignalReceiver>().setDestination(new Vector3(4, 0, 4));
        ai.GetComponent<AISignalReceiver>().addMessage("help");
        Run(4);
        Near(new Vector3(4, 0, 4), ai.transform.position);

        // After arriving, a later moveTo must not be overridden, which shows the help call is
        // answered only once.
        ai.GetComponent<MovementMotor>().moveTo(new Vector3(0, 0, -6));
        Run(7);
        Near(new Vector3(0, 0, -6), ai.transform.position);
    }

    [Fact]
    public void Combat_brain_that_was_hit_by_an_unseen_enemy_crouches_and_moves_off()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        Run(Step);

        // A hit with no enemy in sight makes the soldier crouch and pick destinations within 5 on
        // x and z of where it stands, checked every frame.
        ai.GetComponent<Health>().takeDamage(10);
        bool movedOff = false;
        for (int frame = 0; frame < 75; frame++)
        {
            Run(Step);
            Vector3 offset = ai.GetComponent<MovementMotor>().targetDestination - ai.transform.position;
            Assert.True(Math.Abs(offset.x) <= 5 && Math.Abs(offset.z) <= 5, offset.ToString());
            movedOff |= offset != Vector3.zero;
        }
        Assert.True(movedOff);
        Assert.Equal(1, ai.GetComponent<CapsuleCollider>().height);
    }

    [Fact]
    public void Combat_brain_stops_attacking_once_dead()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        // With revive ruled out, the attack flag must clear in the frame after death, and the
        // ranged module must not be left shooting.
        ai.GetComponent<DeathEffectsBasic>().chanceOfRevive = 0;
        Body("Enemy", new Vector3(0, 0, 10));
        Run(1);
        Assert.True(ai.GetComponent<AttackBase>().isRangedAttack);

        ai.GetComponent<Health>().takeDamage(500);
        Run(Step);
        Assert.False(ai.GetComponent<AttackBase>().isRangedAttack);
        Run(0.5f);
        Assert.False(ai.GetComponent<AttackBase>().isRangedAttack || ai.GetComponent<RangedAttackBasic>().isShooting);
    }

    [Fact]
    public void Combat_brain_fights_again_after_a_revive()
    {
        GameObject ai = Soldier("Enemy", Vector3.zero);
        // Revive is certain, so after 2.5 seconds the soldier is back, and health still falling
        // over the next three seconds shows that it fights again.
        ai.GetComponent<DeathEffectsBasic>().chanceOfRevive = 100;
        Health enemy = Body("Enemy", new Vector3(0, 0, 10), armor: 10);
        Run(1);

        ai.GetComponent<Health>().takeDamage(500);
        Run(2.5f);
        float afterRevive = enemy.health;
        Run(3);
        Assert.True(enemy.health < afterRevive, "health " + enemy.health);
    }

    /// <summary>
    /// A turret facing one enemy 10 ahead, with turretObject left unset; each turret test either
    /// leaves it unset or fills it in.
    /// </summary>
    static GameObject Turret()
    {
        GameObject turret = Make("Turret", Vector3.zero, "Player");
        turret.AddComponent<Brain_SimpleTurretAI>();
        turret.GetComponent<Awareness>().targetTags = new[] { "Enemy" };
        Body("Enemy", new Vector3(0, 0, 10));
        return turret;
    }

    [Fact]
    public void Turret_without_its_turret_object_says_so_and_stays_idle()
    {
        GameObject turret = Turret();
        // Console output is captured so the warning can be read; the finally block restores the
        // original writer even if Run throws.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Run(2);
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("Turret: Your Turret AI is missing the Turret Object reference!", log.ToString());
        Assert.False(turret.GetComponent<AttackBase>().isRangedAttack);
    }

    [Fact]
    public void Turret_stops_firing_for_good_once_dead()
    {
        GameObject turret = Turret();
        // Using the turret's own transform as the rotating part completes its setup.
        turret.GetComponent<Brain_SimpleTurretAI>().turretObject = turret.transform;
        Run(1);
        Assert.True(turret.GetComponent<AttackBase>().isRangedAttack);

        turret.GetComponent<Health>().takeDamage(500);
        Run(0.2f);
        // Reviving the health after death must not restart firing.
        turret.GetComponent<Health>().revive();
        Run(1);
        Assert.False(turret.GetComponent<AttackBase>().isRangedAttack);
    }

    /// <summary>
    /// A Player body with BrainBase and the cover behaviour; where chooses static markers or
    /// dynamic wall cover, and when chooses the moment to seek it.
    /// </summary>
    static sAI_CoverBehavior Hider(sAI_CoverBehavior.CoverLocations where, sAI_CoverBehavior.CoverBehavior when)
    {
        GameObject ai = Make("Hider", Vector3.zero, "Player");
        ai.AddComponent<CapsuleCollider>();
        ai.AddComponent<BrainBase>();
        sAI_CoverBehavior cover = ai.AddComponent<sAI_CoverBehavior>();
        cover.coverLocation = where;
        cover.coverBehavior = when;
        return cover;
    }

    static GameObject Marker(Vector3 position)
    {
        // Hiding places carry both the HidingPlace tag and the marker component.
        GameObject marker = Make("Marker", position, "HidingPlace");
        marker.AddComponent<sAI_HidingMarker>();
        return marker;
    }

    [Fact]
    public void Cover_goes_to_the_nearest_hiding_place_within_proximity()
    {
        Marker(new Vector3(6, 0, 0));
        Marker(new Vector3(-9, 0, 0));
        sAI_CoverBehavior cover = Hider(sAI_CoverBehavior.CoverLocations.StaticOnly, sAI_CoverBehavior.CoverBehavior.Always);
        // With proximity 5 neither the marker at 6 nor the one at -9 counts, so the destination
        // stays at the origin.
        cover.proximity = 5;
        Run(2.1f);
        Assert.Equal(Vector3.zero, cover.GetComponent<MovementMotor>().targetDestination);

        // Widening proximity to 50 brings both in range, and the nearer marker at 6 is chosen.
        cover.proximity = 50;
        Run(1.2f);
        Assert.Equal(new Vector3(6, 0, 0), cover.GetComponent<MovementMotor>().targetDestination);
        Run(3.5f);
        Near(new Vector3(6, 0, 0), cover.transform.position);
    }

    [Fact]
    public void Cover_on_start_only_once_goes_to_the_hiding_place()
    {
        Marker(new Vector3(-4, 0, -3));
        sAI_CoverBehavior cover = Hider(sAI_CoverBehavior.CoverLocations.StaticOnly, sAI_CoverBehavior.CoverBehavior.OnStartOnlyOnce);
        Run(5);

        Near(new Vector3(-4, 0, -3), cover.transform.position);
    }

    [Fact]
    public void Cover_turns_round_on_arrival_at_a_near_cover_without_a_target()
    {
        Marker(new Vector3(20, 0, 21));
        sAI_CoverBehavior cover = Hider(sAI_CoverBehavior.CoverLocations.StaticOnly, sAI_CoverBehavior.CoverBehavior.Always);
        // The hider starts one unit from the marker, and after reaching it with no target it must
        // face along -z.
        cover.transform.position = new Vector3(20, 0, 20);
        Run(2.2f);

        Near(new Vector3(0, 0, -1), cover.transform.forward);
    }

    [Fact]
    public void Cover_finds_dynamic_cover_at_the_nearest_wall_but_not_at_another_AI()
    {
        GameObject wall = Make("Wall", new Vector3(6, 0, 0));
        // The wall is centred at x 6 and is 1 thick, so its face toward the hider is at x 5.5,
        // where the expected cover point lies.
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 3, 10);
        // A soldier stands nearer than the wall, but another AI must not be used as cover.
        Soldier("Enemy", new Vector3(0, 0, 3));
        sAI_CoverBehavior cover = Hider(sAI_CoverBehavior.CoverLocations.DynamicOnly, sAI_CoverBehavior.CoverBehavior.Always);
        Run(2.1f);

        Near(new Vector3(5.5f, 0.6f, 0), cover.GetComponent<MovementMotor>().targetDestination);
        Run(6);
        // The cover point is raised to 0.6, yet the body's height must stay at 0 after moving
        // there.
        Assert.Equal(0, cover.transform.position.y);
    }

    [Fact]
    public void Cover_in_damage_mode_takes_cover_once_hit_and_not_before()
    {
        Marker(new Vector3(6, 0, 0));
        // Damage mode leaves the destination at the origin for three seconds, and only a hit sends
        // the hider to the marker.
        sAI_CoverBehavior cover = Hider(sAI_CoverBehavior.CoverLocations.StaticOnly, sAI_CoverBehavior.CoverBehavior.OnlyWhenTakingDamage);
        Run(3);
        Assert.Equal(Vector3.zero, cover.GetComponent<MovementMotor>().targetDestination);

        cover.GetComponent<Health>().takeDamage(5);
        Run(5);
        Near(new Vector3(6, 0, 0), cover.transform.position);
    }

    [Fact]
    public void Hiding_marker_draws_its_cube_in_the_scene_view()
    {
        Marker(new Vector3(1, 2, 3));
        Engine.DrawGizmos();

        // One cube is expected, at the marker's position with edges of 1.5.
        Assert.Equal((new Vector3(1, 2, 3), new Vector3(1.5f, 1.5f, 1.5f)), Assert.Single(Gizmos.cubes));
    }
}
