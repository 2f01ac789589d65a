/*
 * Runs melee and ranged combat through whole scenarios in a simulated scene. Each test builds
 * attackers and bodies with the SceneTest helpers, advances time with Run, and asserts on health,
 * tags, component flags and projectile objects. Attacks are started and stopped through the
 * attacker's AttackBase component. MeleeAttackBasic, RangedAttackBasic and Brain_SimpleTurretAI
 * supply the timing, damage and aiming. Expected health follows from damage less armor on each
 * hit, for example 15 - 5 = 10 per bullet against armor 5, and the pool tests check that objects
 * are reused, reparented and deactivated.
 */
using PririLio.Core;
using UnityEngine;
using Xunit;

/// <summary>Melee and ranged attacks, the projectiles they fire, the pool they come from, and death.</summary>
public class AttackTests : SceneTest
{
    /// <summary>
    /// Builds a Player-tagged melee attacker that deals 10 per hit and has a sound clip, so tests
    /// can check damage in steps of 10 and that the clip was played.
    /// </summary>
    static MeleeAttackBasic Fighter(Vector3 position)
    {
        MeleeAttackBasic melee = Make("Fighter", position, "Player").AddComponent<MeleeAttackBasic>();
        melee.damage = 10;
        melee.attackSoundClip = new AudioClip();
        return melee;
    }

    [Fact]
    public void Melee_hits_its_target_every_interval_while_the_attack_holds_and_stops_when_cleared()
    {
        MeleeAttackBasic melee = Fighter(Vector3.zero);
        Health enemy = Body("Enemy", new Vector3(0, 0, 2));
        // One frame lets the freshly added components start before any attack is ordered.
        Run(Step);

        melee.GetComponent<AttackBase>().executeMeleeAttack(enemy.gameObject);
        Run(4.1f);
        // After about four seconds at least two hits must have landed, and the modulo check allows
        // only whole hits, such as 80 or 70 but never 75.
        Assert.True(enemy.health <= 80 && enemy.health % 10 == 0, "health " + enemy.health);
        Assert.Contains(melee.attackSoundClip, melee.GetComponent<AudioSource>().played);

        melee.GetComponent<AttackBase>().stopMeleeAttack();
        // The extra frame lets the stop take effect before the baseline is read, so a hit landing
        // in that same frame is not counted against the three quiet seconds.
        Run(Step);
        float afterStop = enemy.health;
        Run(3);
        Assert.Equal(afterStop, enemy.health);
        Assert.False(melee.isAttacking);
    }

    [Fact]
    public void Melee_does_no_damage_out_of_reach_or_while_melee_is_disabled()
    {
        // The first enemy is 5 away, beyond the reach that the 2-unit hit in the first test
        // proves, and the second is within that reach but faces an attacker with melee turned off.
        MeleeAttackBasic far = Fighter(Vector3.zero), disabled = Fighter(new Vector3(20, 0, 0));
        Health farEnemy = Body("Enemy", new Vector3(0, 0, 5)), nearEnemy = Body("Enemy", new Vector3(20, 0, 2));
        disabled.GetComponent<AttackBase>().meleeAttackEnabled = false;
        Run(Step);

        far.GetComponent<AttackBase>().executeMeleeAttack(farEnemy.gameObject);
        disabled.GetComponent<AttackBase>().executeMeleeAttack(nearEnemy.gameObject);
        Run(4);
        Assert.Equal(100, farEnemy.health);
        Assert.Equal(100, nearEnemy.health);
    }

    static Brain_SimpleTurretAI Turret(GameObject prefab)
    {
        GameObject turret = Make("Turret", Vector3.zero, "Player");
        Brain_SimpleTurretAI brain = turret.AddComponent<Brain_SimpleTurretAI>();
        brain.turretObject = Child(turret.transform, "Head", new Vector3(0, 0.3f, 0)).transform;
        turret.GetComponent<Awareness>().targetTags = new[] { "Enemy" };
        RangedAttackBasic gun = turret.AddComponent<RangedAttackBasic>();
        gun.projectile = prefab;
        gun.firingPoint = Child(brain.turretObject, "Muzzle", Vector3.forward).transform;
        return brain;
    }

    [Fact]
    public void Turret_turns_to_an_enemy_in_range_and_its_pooled_shots_hit_and_go_back_to_their_slot()
    {
        GameObject prefab = Bullet();
        // A pool of one bullet, so the shot found by name below is the pool's only object.
        ObjectPool pool = Pool(1, prefab);
        Health enemy = Body("Enemy", new Vector3(7, 0, 7), armor: 5);
        Brain_SimpleTurretAI brain = Turret(prefab);
        brain.GetComponent<RangedAttackBasic>().timeBetweenShots = 1.5f;

        Run(2);
        // The turret is expected to aim at a point 0.8 above the enemy's base, measured from the
        // Head, within one degree after two seconds.
        Assert.True(Vector3.Angle(brain.turretObject.forward, new Vector3(7, 0.8f, 7) - brain.turretObject.position) < 1);
        GameObject shot = GameObject.Find("Bullet(Clone)");
        Assert.Equal("Player", shot.GetComponent<DamageOnImpact>().ownerTag);

        Run(1.5f);
        Assert.True(shot.activeSelf);
        Assert.Equal(800 * Step, shot.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Run(2.5f);
        // Three hits of 15 less 5 armor each take health from 100 to 70.
        Assert.Equal(100 - 3 * (15 - 5), enemy.health);
        Assert.False(shot.activeSelf);
        // Once inactive, the shot must be back in its slot, so the next retrieval for the prefab
        // returns that same object.
        Assert.Same(shot, pool.retrieveObject(prefab));
    }

    [Fact]
    public void Turret_turns_to_the_next_enemy_once_its_target_is_gone()
    {
        // The second enemy lies on the far side of the turret, so after the first is destroyed the
        // Head must swing about 135 degrees to reach it.
        Health first = Body("Enemy", new Vector3(8, 0, 8)), next = Body("Enemy", new Vector3(-12, 0, 0));
        Brain_SimpleTurretAI brain = Turret(Bullet());
        Run(1);

        Object.Destroy(first.gameObject);
        Run(5);
        Assert.True(Vector3.Angle(brain.turretObject.forward, next.transform.position - brain.turretObject.position) < 5);
        Assert.True(next.health < 100);
    }

    [Fact]
    public void Pooled_shot_still_hits_after_its_self_destruct_fell_due_while_it_sat_in_the_pool()
    {
        GameObject prefab = Bullet();
        Pool(1, prefab);
        Health enemy = Body("Enemy", new Vector3(0, 0, 10), armor: 5);
        RangedAttackBasic gun = Make("Gunner", Vector3.zero, "Player").AddComponent<RangedAttackBasic>();
        gun.projectile = prefab;
        gun.timeBetweenShots = 2;
        Run(Step);

        gun.GetComponent<AttackBase>().executeRangedAttack();
        Run(8.8f);
        // With one pooled bullet and a shot every 2 seconds, the same bullet is refired; four hits
        // of 10 within 8.8 seconds mean no reused flight was cut short by timing left over from an
        // earlier one.
        Assert.Equal(100 - 4 * (15 - 5), enemy.health);
    }

    [Fact]
    public void Ranged_without_a_pool_instantiates_each_shot_from_rest_and_stops_when_the_flag_clears()
    {
        RangedAttackBasic gun = Make("Gunner", Vector3.zero, "Player").AddComponent<RangedAttackBasic>();
        gun.projectile = Bullet();
        gun.timeBetweenShots = 1;
        // A 90 degree turn about y makes the gunner's forward point along +x, which is why the
        // expected velocity has only an x part.
        gun.transform.rotation = Quaternion.Euler(0, 90, 0);
        Run(Step);

        gun.GetComponent<AttackBase>().executeRangedAttack();
        Run(1.1f);
        GameObject[] shots = GameObject.FindGameObjectsWithTag("Projectile");
        Assert.Single(shots);
        Near(new Vector3(800 * Step, 0, 0), shots[0].GetComponent<Rigidbody>().velocity, 0.01f);

        gun.GetComponent<AttackBase>().stopRangedAttack();
        Run(2);
        // Still a single projectile two seconds after the stop, so clearing the flag ends firing
        // while the shot already in flight stays in the scene.
        Assert.Single(GameObject.FindGameObjectsWithTag("Projectile"));
    }

    [Fact]
    public void Pool_hands_out_by_prefab_or_clone_name_takes_back_into_the_slot_and_overflows_when_full()
    {
        GameObject crate = Make("Crate", Vector3.zero);
        crate.SetActive(false);
        ObjectPool pool = Pool(2, crate);
        Run(Step);

        // retrieveObject accepts either the prefab or a clone made from it; the second call passes
        // the first clone and still gets a separate object.
        GameObject first = pool.retrieveObject(crate);
        GameObject second = pool.retrieveObject(first);
        Assert.True(first.activeSelf && second.activeSelf);
        Assert.NotSame(first, second);
        // Objects that are handed out are detached from the pool's transform.
        Assert.Null(first.transform.parent);
        // A third request while both objects are out must not hand back either of them.
        GameObject overflow = pool.retrieveObject(crate);
        Assert.True(overflow != first && overflow != second);

        // Returning an object deactivates it and puts it back under the pool, and the freed slot
        // is the one served next.
        pool.returnObject(first);
        Assert.False(first.activeSelf);
        Assert.Same(pool.transform, first.transform.parent);
        Assert.Same(first, pool.retrieveObject(crate));

        GameObject stranger = Make("Stranger", Vector3.zero);
        // An object from no known prefab gets null, and returning such an object or the overflow
        // object destroys it instead of keeping it, which shows as == null one frame later.
        Assert.Null(pool.retrieveObject(stranger));
        pool.returnObject(stranger);
        pool.returnObject(overflow);
        Run(Step);
        Assert.True(stranger == null && overflow == null);
    }

    [Fact]
    public void Pool_keeps_a_block_per_prefab_and_refuses_when_full_unless_it_may_instantiate()
    {
        GameObject a = Make("A", Vector3.zero), b = Make("B", Vector3.zero);
        a.SetActive(false);
        b.SetActive(false);
        // One slot each for A and B; with autoInstantiateIfFull off, a second request for A
        // returns null instead of making a new object.
        ObjectPool pool = Pool(1, a, b);
        pool.autoInstantiateIfFull = false;
        Run(Step);

        GameObject fromA = pool.retrieveObject(a);
        GameObject fromB = pool.retrieveObject(b);
        Assert.Equal(("A(Clone)", "B(Clone)"), (fromA.name, fromB.name));
        Assert.Null(pool.retrieveObject(a));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Projectile_ignores_dead_bodies_and_without_a_pool_is_destroyed_on_impact()
    {
        // A BulletIgnore body counts as dead to projectiles: the shot placed on it does no damage
        // and survives, while the shot on the living enemy deals 15 and, with no pool, is
        // destroyed.
        Health living = Body("Enemy", new Vector3(0, 0, 10)), dead = Body("BulletIgnore", new Vector3(5, 0, 10));
        GameObject prefab = Bullet();
        GameObject hit = Object.Instantiate(prefab, new Vector3(0, 0, 10), Quaternion.identity) as GameObject;
        GameObject missed = Object.Instantiate(prefab, new Vector3(5, 0, 10), Quaternion.identity) as GameObject;
        Run(Step * 2);

        Assert.Equal(85, living.health);
        Assert.True(hit == null);
        Assert.Equal(100, dead.health);
        Assert.True(missed != null);
    }

    [Fact]
    public void Projectile_that_stays_in_a_body_keeps_hurting_it_each_step()
    {
        Health enemy = Body("Enemy", Vector3.zero);
        GameObject prefab = Bullet();
        // With destroyOnImpact off the bullet stays inside the body and deals 1 damage per step,
        // so five steps take health from 100 to 95.
        prefab.GetComponent<DamageOnImpact>().destroyOnImpact = false;
        prefab.GetComponent<DamageOnImpact>().damage = 1;
        Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Run(Step * 5);

        Assert.Equal(95, enemy.health);
    }

    /// <summary>
    /// Builds a Player body with the modules that death is expected to shut down; the Rigidbody is
    /// optional so death can be checked with and without one.
    /// </summary>
    static GameObject Mortal(float chanceOfRevive, bool rigidbody = true)
    {
        GameObject ai = Make("Mortal", Vector3.zero, "Player");
        ai.AddComponent<CapsuleCollider>();
        if (rigidbody) ai.AddComponent<Rigidbody>();
        ai.AddComponent<MovementMotor>();
        ai.AddComponent<Awareness>();
        ai.AddComponent<AttackBase>();
        DeathEffectsBasic death = ai.AddComponent<DeathEffectsBasic>();
        death.chanceOfRevive = chanceOfRevive;
        death.deathSound = new AudioClip();
        return ai;
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(0.5f, false)]
    public void Death_without_revive_runs_once_shuts_the_body_down_drops_the_weapon_and_removes_the_corpse(float chanceOfRevive, bool rigidbody)
    {
        // The second case runs without a Rigidbody, so the constraints check is skipped for it.
        GameObject ai = Mortal(chanceOfRevive, rigidbody);
        DeathEffectsBasic death = ai.GetComponent<DeathEffectsBasic>();
        death.dropWeaponOnDeath = true;
        death.weaponModel = Child(ai.transform, "Rifle", Vector3.forward);
        Run(Step);

        ai.GetComponent<AttackBase>().executeRangedAttack();
        // 500 damage kills a body that starts at 100 health.
        ai.GetComponent<Health>().takeDamage(500);
        Run(0.2f);
        Assert.Equal("BulletIgnore", ai.tag);
        Assert.False(ai.GetComponent<AttackBase>().isRangedAttack);
        Assert.False(ai.GetComponent<MovementMotor>().enabled || ai.GetComponent<Awareness>().enabled || ai.GetComponent<NavMeshAgent>().enabled);
        Assert.False(ai.GetComponent<CapsuleCollider>().enabled);
        if (rigidbody) Assert.Equal(RigidbodyConstraints.FreezePosition, ai.GetComponent<Rigidbody>().constraints);
        Assert.Null(death.weaponModel.transform.parent);
        // The death sound plays at a world point rather than through the body's AudioSource, and
        // Assert.Single shows that the death effects ran only once.
        Assert.Same(death.deathSound, Assert.Single(AudioSource.playedAtPoint));

        Run(1);
        // One second later the corpse has been destroyed, while the weapon that was detached from
        // it survives.
        Assert.True(ai == null);
        Assert.True(death.weaponModel != null);
    }

    [Fact]
    public void Death_with_a_sure_revive_brings_the_body_back_after_a_window_where_bullets_pass()
    {
        GameObject ai = Mortal(100);
        Run(Step);

        ai.GetComponent<Health>().takeDamage(500);
        // Within 0.2 seconds the body is revived to full health but stays tagged BulletIgnore with
        // movement off; two seconds later its tag and movement are restored.
        Run(0.2f);
        Assert.True(ai.GetComponent<Health>().alive);
        Assert.Equal(100, ai.GetComponent<Health>().health);
        Assert.Equal("BulletIgnore", ai.tag);
        Assert.False(ai.GetComponent<MovementMotor>().enabled);

        Run(2);
        Assert.Equal("Player", ai.tag);
        Assert.True(ai.GetComponent<MovementMotor>().enabled);
    }

    [Fact]
    public void Instant_kill_area_hit_kills_through_armor_and_rules_out_revive()
    {
        GameObject ai = Mortal(100);
        // The instant-kill hit area lets one 15-damage bullet kill through 50 armor, and it sets
        // chanceOfRevive to 0, which cancels the sure revive.
        ai.AddComponent<InstantKillHitArea>();
        ai.GetComponent<Health>().armor = 50;
        Run(Step);

        Object.Instantiate(Bullet(), Vector3.zero, Quaternion.identity);
        Run(0.3f);
        Assert.Equal(0, ai.GetComponent<DeathEffectsBasic>().chanceOfRevive);
        Assert.False(ai.GetComponent<Health>().alive);
        Assert.Equal("BulletIgnore", ai.tag);
    }
}
