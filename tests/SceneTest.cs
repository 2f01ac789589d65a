using PririLio.Core;
using UnityEngine;
using Xunit;

// The stand-in's scene is one shared static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its scene in code from an empty one, as a Unity scene would hold it, and runs
/// frames at Unity's fixed step through the stand-in's driver.
/// </summary>
public abstract class SceneTest
{
    protected const float Step = 0.02f;

    protected SceneTest()
    {
        Engine.Reset();
    }

    protected static void Run(float seconds)
    {
        for (int frame = 0; frame < (int)System.Math.Round(seconds / Step); frame++) Engine.Step(Step);
    }

    protected static GameObject Make(string name, Vector3 position, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.position = position;
        return go;
    }

    protected static GameObject Child(Transform parent, string name, Vector3 offset)
    {
        GameObject child = Make(name, parent.position + parent.rotation * offset);
        child.transform.rotation = parent.rotation;
        child.transform.parent = parent;
        return child;
    }

    /// <summary>A standing body with Health, tagged, that bullets and scans can find.</summary>
    protected static Health Body(string tag, Vector3 position, float armor = 0)
    {
        GameObject body = Make(tag, position, tag);
        body.AddComponent<CapsuleCollider>();
        Health health = body.AddComponent<Health>();
        health.armor = armor;
        health.healthRegenRate = 0;
        return health;
    }

    /// <summary>A projectile prefab, kept out of the scene.</summary>
    protected static GameObject Bullet()
    {
        GameObject bullet = Make("Bullet", Vector3.zero, "Projectile");
        bullet.AddComponent<SphereCollider>().isTrigger = true;
        bullet.GetComponent<SphereCollider>().radius = 0.1f;
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<Projectile>();
        bullet.AddComponent<DamageOnImpact>().destroyOnImpact = true;
        bullet.SetActive(false);
        return bullet;
    }

    protected static ObjectPool Pool(int amount, params GameObject[] prefabs)
    {
        ObjectPool pool = Make("Object Pool", Vector3.zero).AddComponent<ObjectPool>();
        pool.objectsToPool = prefabs;
        pool.poolAmountEachObj = amount;
        return pool;
    }

    /// <summary>A soldier with the standard brain, facing +z, that does not wander off.</summary>
    protected static GameObject Soldier(string enemyTag, Vector3 position)
    {
        GameObject soldier = Make("Soldier", position, "Player");
        soldier.AddComponent<CapsuleCollider>();
        soldier.AddComponent<Rigidbody>();
        soldier.AddComponent<Brain_StandardCombatAI>();
        soldier.GetComponent<Awareness>().targetTags = new[] { enemyTag };
        soldier.GetComponent<PatrolAndWander>().wanderOnStart = false;
        soldier.GetComponent<RangedAttackBasic>().projectile = Bullet();
        soldier.GetComponent<RangedAttackBasic>().firingPoint = Child(soldier.transform, "Muzzle", new Vector3(0, 0.3f, 1)).transform;
        return soldier;
    }

    protected static void Near(Vector3 expected, Vector3 actual, float within = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= within, $"expected {expected}, got {actual}");
    }
}
