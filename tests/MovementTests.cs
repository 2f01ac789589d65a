/*
 * Tests MovementMotor's walking, crouching, stamina and running, the PatrolAndWander behaviour
 * that sets its destinations, and CameraSmoothFollow. Each test builds bodies, gives orders such
 * as moveTo, goCrouch or stopMoving, and advances simulated time. It then checks position, agent
 * speed, stamina, capsule shape or animator flags.
 */
using PririLio.Core;
using UnityEngine;
using Xunit;

/// <summary>MovementMotor, the wander behaviour on top of it, and the camera that follows.</summary>
public class MovementTests : SceneTest
{
    /// <summary>
    /// Tests read the NavMeshAgent and Awareness from walkers without adding them, so they rely on
    /// the motor and wander components bringing them.
    /// </summary>
    static MovementMotor Walker(Vector3 position)
    {
        GameObject walker = Make("Walker", position, "Player");
        walker.AddComponent<CapsuleCollider>();
        return walker.AddComponent<MovementMotor>();
    }

    [Fact]
    public void Motor_walks_to_its_destination_and_crouches_to_half_height_and_back()
    {
        MovementMotor motor = Walker(Vector3.zero);
        CapsuleCollider capsule = motor.GetComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        Run(Step);

        // Six units at walking speed 2 take about three seconds, so the motor is still moving
        // after two seconds and has arrived after four.
        motor.moveTo(new Vector3(6, 0, 0));
        Run(2);
        Assert.True(motor.isMoving);
        Assert.Equal(2, motor.GetComponent<NavMeshAgent>().speed);
        Run(2);
        Near(new Vector3(6, 0, 0), motor.transform.position);
        Assert.Equal(0, motor.distanceToDestination);

        // Crouching halves the capsule, height 2 to 1 and center 1 to 0.5, and standing up
        // restores both.
        motor.goCrouch();
        Run(1.3f);
        Assert.Equal((1f, 0.5f), (capsule.height, capsule.center.y));
        motor.stopCrouch();
        Run(1.3f);
        Assert.Equal((2f, 1f), (capsule.height, capsule.center.y));
    }

    [Fact]
    public void Motor_with_stamina_drains_it_while_moving_and_halts_when_it_runs_out()
    {
        // Both walkers use stamina, but motor starts with 10 and heads 100 away, while near has
        // one unit to go; motor runs dry and halts, while near keeps between 90 and 99.
        MovementMotor motor = Walker(Vector3.zero), near = Walker(new Vector3(0, 0, 20));
        motor.useStamina = near.useStamina = true;
        motor.currentStamina = 10;
        Run(Step);

        motor.moveTo(new Vector3(100, 0, 0));
        near.moveTo(new Vector3(0, 0, 21));
        Run(0.5f);
        Assert.InRange(motor.currentStamina, 1, 9);
        Run(2);
        Assert.Equal(0, motor.currentStamina);
        Assert.InRange(near.currentStamina, 90, 99);
        float halted = motor.transform.position.x;
        Run(1);
        Assert.Equal(halted, motor.transform.position.x);
        Assert.False(motor.isMoving);
    }

    [Fact]
    public void Motor_that_may_run_boosts_then_rests_and_a_new_path_starts_one_new_cycle()
    {
        MovementMotor motor = Walker(Vector3.zero);
        motor.useStamina = motor.canRun = true;
        NavMeshAgent agent = motor.GetComponent<NavMeshAgent>();
        Run(Step);

        // Running boosts speed to 8 for about a second before it drops back to 2; a new path
        // starts one more boost, after which the speed stays at 2 for the next four seconds.
        motor.moveTo(new Vector3(0, 0, 200));
        Run(1);
        Assert.Equal(8, agent.speed);
        Run(1);
        Assert.Equal(2, agent.speed);
        motor.moveTo(new Vector3(0, 0, -200));
        Run(1);
        Assert.Equal(8, agent.speed);
        Run(4);
        Assert.Equal(2, agent.speed);
    }

    [Fact]
    public void Motor_with_an_animator_shows_run_while_moving_and_idle_when_still()
    {
        MovementMotor motor = Walker(Vector3.zero);
        Animator animator = motor.gameObject.AddComponent<Animator>();
        // 0.2 seconds give the animator its Idle flag before any order is given.
        Run(0.2f);
        Assert.True(animator.bools["Idle"]);

        motor.moveTo(new Vector3(10, 0, 0));
        Run(0.5f);
        Assert.True(animator.bools["Run"]);
        Assert.False(animator.bools["Idle"]);

        motor.stopMoving();
        Run(0.5f);
        Assert.True(animator.bools["Idle"]);
        Assert.False(animator.bools["Run"]);
    }

    [Fact]
    public void Wanderer_walks_to_points_within_its_wander_distance()
    {
        MovementMotor motor = Walker(new Vector3(50, 0, 50));
        PatrolAndWander wander = motor.gameObject.AddComponent<PatrolAndWander>();
        wander.wanderDistance = 5;
        // By 2.1 seconds the wanderer has picked a goal within 5 of its start on x and z, at
        // ground height.
        Run(2.1f);

        Assert.True(wander.isWandering);
        Vector3 goal = motor.targetDestination;
        Assert.True(System.Math.Abs(goal.x - 50) <= 5 && System.Math.Abs(goal.z - 50) <= 5 && goal.y == 0, goal.ToString());
        Run(1.5f);
        // Passes if the walker has moved closer to its goal or is already standing on it.
        Assert.True(Vector3.Distance(motor.transform.position, goal) < Vector3.Distance(new Vector3(50, 0, 50), goal) || goal == motor.transform.position);
    }

    [Fact]
    public void Wanderer_with_default_options_holds_for_a_seen_enemy_and_without_them_is_restricted_to_wandering()
    {
        MovementMotor watchful = Walker(Vector3.zero), restricted = Walker(new Vector3(0, 0, 100));
        PatrolAndWander holds = watchful.gameObject.AddComponent<PatrolAndWander>();
        watchful.GetComponent<Awareness>().targetTags = new[] { "Enemy" };
        Body("Enemy", new Vector3(0, 0, 10));
        PatrolAndWander roams = restricted.gameObject.AddComponent<PatrolAndWander>();
        // With both cancel options off, the motor is restricted to wander moves, while the default
        // wanderer with an enemy in sight does not wander.
        roams.cancelOnMove = false;
        roams.cancelOnEnemySpotted = false;
        Run(2.1f);

        Assert.False(holds.isWandering);
        Assert.True(roams.isWandering && restricted.movementRestrictedToWander);
    }

    [Fact]
    public void Camera_settles_behind_its_target_at_its_distance_and_height_looking_at_it()
    {
        GameObject target = Make("Target", new Vector3(3, 1, 3));
        // A 90 degree turn about y makes the target face +x, so behind it is -x.
        target.transform.rotation = Quaternion.Euler(0, 90, 0);
        CameraSmoothFollow follow = Make("Camera", new Vector3(40, 20, -40)).AddComponent<CameraSmoothFollow>();
        follow.target = target.transform;
        Run(3);

        // The camera should settle 10 behind and 5 above the target, at (-7, 6, 3), looking at it
        // within half a degree.
        Near(new Vector3(3 - 10, 1 + 5, 3), follow.transform.position);
        Assert.True(Vector3.Angle(follow.transform.forward, target.transform.position - follow.transform.position) < 0.5f);
    }
}
