// Does the part that Unity's editor and player do: builds a scene in code, with the fields set as a
// scene would set them, runs its frames through the stand-in's driver and prints what happens.
using System.Linq;
using PririLio.Core;
using PririLio.Extensions.CoverSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Each engine step advances 0.02 seconds, so 50 steps make one simulated second in the battle
// loop.
const float Step = 0.02f;

// Before the battle: the squad grid, whose cells the pointer enters as the event system would.
EventController controller = new GameObject("Squad Grid").AddComponent<EventController>();
// With these values, DeductCoins leaves 60 coins after one placement and 20 after two; then
// CoinCheck (20 < 40) and SpawnedCheck (2 < 2) are both false.
controller.LevelInfo = new Info { LevelCoins = 100, PlayerSpawnAmount = 2 };
controller.SelectableSprite = new Sprite();
controller.SelectablePrice = 40;
EventTrigger[] cells = new EventTrigger[3];
for (int i = 0; i < cells.Length; i++)
{
    GameObject cell = new GameObject("Cell " + i);
    cell.AddComponent<Image>();
    cell.AddComponent<SelectedItem>();
    cells[i] = cell.GetComponent<EventTrigger>();
}
// One step lets EventController.Start set Instance and copy Coins from LevelInfo before any
// pointer event arrives.
Engine.Step(Step);
// Cells 0 and 2 are entered a second time, after two placements would already have used up the
// coins and places.
foreach (int i in new[] { 0, 1, 2, 0, 2 })
{
    cells[i].OnPointerEnter(new PointerEventData());
    System.Console.WriteLine($"pointer enters cell {i}: {controller.Coins} coins, {controller.SpawnedAmount} soldiers placed");
}

// The battle.
GameObject bullet = new GameObject("Bullet");
bullet.tag = "Projectile";
bullet.AddComponent<SphereCollider>().isTrigger = true;
bullet.GetComponent<SphereCollider>().radius = 0.1f;
bullet.AddComponent<Rigidbody>();
bullet.AddComponent<Projectile>().bulletSpeed = 1500;
bullet.AddComponent<DamageOnImpact>().destroyOnImpact = true;
// Kept inactive as a template: it is both the pooled type and each gun's projectile, and shoot
// reads bulletSpeed from it and instantiates it when the pool returns nothing.
bullet.SetActive(false);
// The name must be exactly this, because shoot finds the pool by name; under any other name every
// shot would be instantiated.
ObjectPool pool = new GameObject("Object Pool").AddComponent<ObjectPool>();
pool.objectsToPool = new[] { bullet };
pool.poolAmountEachObj = 40;

GameObject Child(Transform parent, string name, Vector3 offset)
{
    GameObject child = new GameObject(name);
    // The offset is turned by the parent's rotation. For a soldier at (0,0,20) facing 180, the
    // muzzle offset (0,0.3,1) becomes (0,0.3,-1), which puts the muzzle at (0,0.3,19).
    child.transform.position = parent.position + parent.rotation * offset;
    child.transform.rotation = parent.rotation;
    // Parenting keeps the world pose just set, so the child then moves with its parent.
    child.transform.parent = parent;
    return child;
}

GameObject Soldier(string team, string enemy, Vector3 position, float facing)
{
    GameObject soldier = new GameObject(team + " Soldier");
    soldier.tag = team;
    soldier.transform.position = position;
    soldier.transform.rotation = Quaternion.Euler(0, facing, 0);
    soldier.AddComponent<CapsuleCollider>();
    soldier.AddComponent<Rigidbody>();
    // Adding the brain pulls in its required components, so the GetComponent calls below find
    // Awareness, PatrolAndWander and RangedAttackBasic.
    soldier.AddComponent<Brain_StandardCombatAI>();
    soldier.GetComponent<Awareness>().targetTags = new[] { enemy };
    soldier.GetComponent<PatrolAndWander>().wanderOnStart = false;
    RangedAttackBasic gun = soldier.GetComponent<RangedAttackBasic>();
    gun.projectile = bullet;
    // The first shot comes one second after the ranged attack starts, then one shot every second.
    gun.timeBetweenShots = 1;
    // In front of the soldier and above its line of sight, so its shots don't hide the target.
    gun.firingPoint = Child(soldier.transform, "Muzzle", new Vector3(0, 0.3f, 1)).transform;
    return soldier;
}

GameObject red = Soldier("Red", "Blue", Vector3.zero, 0);
GameObject turret = new GameObject("Red Turret");
turret.tag = "Red";
turret.transform.position = new Vector3(6, 0, 0);
turret.AddComponent<BoxCollider>();
// turretObject is the head that the brain rotates; without it the brain's Start returns early and
// the turret never acts.
turret.AddComponent<Brain_SimpleTurretAI>().turretObject = Child(turret.transform, "Turret Head", new Vector3(0, 0.3f, 0)).transform;
turret.GetComponent<Awareness>().targetTags = new[] { "Blue" };
// Added by hand because the turret brain does not require it; without it, nothing here would turn
// AttackBase's ranged flag into shots.
RangedAttackBasic cannon = turret.AddComponent<RangedAttackBasic>();
cannon.projectile = bullet;
cannon.timeBetweenShots = 1.5f;
// As a child of the head, the muzzle turns with it, so cannon shots follow the head's aim.
cannon.firingPoint = Child(turret.GetComponent<Brain_SimpleTurretAI>().turretObject, "Turret Muzzle", Vector3.forward).transform;

GameObject blue = Soldier("Blue", "Red", new Vector3(0, 0, 20), 180);
// With chasing off, blue stays in place, and delayLookAndAttack snaps it to face its target before
// each attack starts.
blue.GetComponent<Brain_StandardCombatAI>().chaseEnemies = false;
blue.AddComponent<sAI_CoverBehavior>().coverLocation = sAI_CoverBehavior.CoverLocations.StaticOnly;
GameObject marker = new GameObject("Hiding Spot");
marker.tag = "HidingPlace";
marker.transform.position = new Vector3(-8, 0, 18);
marker.AddComponent<sAI_HidingMarker>();

CameraSmoothFollow follow = new GameObject("Main Camera").AddComponent<CameraSmoothFollow>();
follow.target = red.transform;
GameObject water = new GameObject("Water");
water.AddComponent<Renderer>();
water.AddComponent<TextureRepeat>().Speed = 0.1f;

GameObject[] units = { red, turret, blue };
for (int second = 1; second <= 20; second++)
{
    // Twenty simulated seconds, each printed as every unit's position, health and whether it is
    // alive.
    for (int frame = 0; frame < 50; frame++) Engine.Step(Step);
    System.Console.Write($"t={Time.time:F0}s");
    foreach (GameObject unit in units)
    {
        Health health = unit.GetComponent<Health>();
        System.Console.Write($" | {unit.name} at {unit.transform.position}, health {health.health:F0}, {(health.alive ? "alive" : "dead")}");
    }
    System.Console.WriteLine();
}

Engine.DrawGizmos();
System.Console.WriteLine("alive at the end: " + string.Join(", ", units.Where(u => u.GetComponent<Health>().alive).Select(u => u.name)));
System.Console.WriteLine($"camera at {follow.transform.position}, water texture offset {water.GetComponent<Renderer>().material.mainTextureOffset}, gizmo cubes drawn: {Gizmos.cubes.Count}");
