/*
 * Builds a playable scene from a text map. It resets the scene and its layer names and makes the
 * shared blood splat and enemy bullet prefabs and the detritus and sound managers. It then walks
 * every character of the map and runs that character's builder from the legend. Builders make
 * objects with Make, give them circle colliders or triggers, and set up components with Add, which
 * writes serialized fields by name. After the walk, keys are wired to locked doors and a navmesh
 * covering the map's rectangle is given the player. The prefab fields are filled before the walk
 * because Enemy reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

// Builds a level from a character map, one row a line, top row first, as its scene would hold it:
// # wall, . floor, P player, E melee enemy, S shooting enemy, D door, L locked door, k key,
// h health pickup, a ammo pickup, G goal.
public static class Level
{
    static ParticleSystem blood_;
    static EnemyBullet bullet_;

    public static void Load(string map)
    {
        Scene.Clear();
        // Layer numbers are indexes into this array, so Solid is 1, Player 3 and Bullet 4; it has
        // to be assigned before any Make or NameToLayer call below.
        Scene.layers = new[] { "Default", "Solid", "Door", "Player", "Bullet", "BulletFF" };
        var prefab = Scene.Prefab("BloodSplat");
        prefab.AddComponent<BloodSplat>();
        blood_ = prefab.AddComponent<ParticleSystem>();
        prefab = Scene.Prefab("EnemyBullet");
        prefab.layer = LayerMask.NameToLayer("Bullet");
        prefab.AddComponent<Rigidbody2D>();
        Collider(prefab, 0.1f, true);
        bullet_ = Add<EnemyBullet>(prefab, "Damage", 5f, "PlayerSplatSound", new AudioClip());
        Add<DetritusManager>(new GameObject("DetritusManager"), "BrokenDetritusPrefab",
            Scene.Prefab("BrokenDetritus").AddComponent<BrokenDetritus>());
        Add<SFXManager>(new GameObject("SFXManager"), "SoundPrefab",
            Scene.Prefab("Sound").AddComponent<AudioSource>());

        var (keys, lockedDoors) = (new List<KeyComp>(), new List<DoorComp>());
        Player player = null;
        var legend = new Dictionary<char, Action<Vector3>>
        {
            ['#'] = position => Collider(Make("Wall", position, null, "Solid"), 0.5f, false),
            ['P'] = position =>
            {
                var go = Make("Player", position, null, "Player");
                go.AddComponent<Rigidbody2D>();
                Collider(go, 0.3f, false);
                player = Add<Player>(go, "maxHealth", 100f, "ammoTypes", new[] { "bullets" }, "maxAmmo", new[] { 30 });
            },
            ['E'] = position => Enemy(position, false),
            ['S'] = position => Enemy(position, true),
            ['D'] = position => Door(position, false),
            ['L'] = position => lockedDoors.Add(Door(position, true)),
            ['k'] = position => keys.Add(Key(position)),
            ['h'] = position => Add<HealthPickup>(Trigger("HealthPickup", position).gameObject, "amount", 25f),
            ['a'] = position => Add<AmmoPickup>(Trigger("AmmoPickup", position).gameObject, "type", "bullets", "amount", 10),
            ['G'] = position => Trigger("Goal", position).gameObject.AddComponent<GoalComp>()
        };
        var rows = map.Split('\n');
        for (var row = 0; row < rows.Length; row++)
        {
            for (var x = 0; x < rows[row].Length; x++)
            {
                // Characters not in the legend, such as '.', build nothing; a trailing '\r' from
                // Windows line endings is skipped too but still counts toward the row width used
                // for the navmesh.
                if (legend.TryGetValue(rows[row][x], out var build))
                {
                    // Cell centres, with the row index flipped so the first line is highest: in a
                    // five-line map, column 2 of the first line gives (2.5, 4.5), and every cell
                    // of the last line has y 0.5.
                    build(new Vector3(x + 0.5f, rows.Length - row - 0.5f));
                }
            }
        }

        // Every key unlocks every locked door, wherever each stands: two keys and three locked
        // doors add six listeners.
        keys.ForEach(key => lockedDoors.ForEach(door => key.OnPickup.AddListener(door.Unlock)));
        var navmesh = new GameObject("Navmesh");
        // The bounds start at cell (0, 0) and span the longest row by the number of rows, one cell
        // deep; shorter rows leave empty cells on their right.
        navmesh.AddComponent<Tilemap>().cellBounds =
            new BoundsInt(Vector3Int.zero, new Vector3Int(rows.Max(r => r.Length), rows.Length, 1));
        Add<EnemyNavmesh>(navmesh, "enemyRadius", 0.3f,
            "enemySolid", (LayerMask)LayerMask.GetMask("Solid"), "player", player);
    }

    static void Enemy(Vector3 position, bool shoot)
    {
        var go = Make(shoot ? "Shooter" : "Enemy", position);
        var bar = Make("HealthBar", position, go.transform);
        var enemy = Add<BasicEnemyComp>(go, "viewDistance", 6f, "speed", 2f,
            "commenceAttackDistance", shoot ? 5f : 1.2f, "pursueCutoffDistance", shoot ? 4f : 1f,
            "preAttackDelay", 0.3f, "postAttackDelay", 0.5f, "attackDistance", shoot ? 6f : 1.5f,
            "damage", 10f, "maxHealth", 30f, "massiveDamageAmount", 10f, "massiveDamageProb", 1f,
            "shoot", shoot, "shootForce", 5f, "bullet", bullet_, "BloodSplat", blood_, "BulletRadius", 0.1f,
            "healthBar", Add<ValueBar>(bar, "background", Part(bar, 1), "fill", Part(bar, 1)));
        // No collider is added in this method, so this line relies on go holding one after
        // Add<BasicEnemyComp>. Without one, GetComponent gives null and the assignment throws.
        go.GetComponent<CircleCollider2D>().radius = 0.4f;

        var body = Make("Body", position, go.transform);
        Add<EnemyBody>(body, "parent", enemy, "AnimationSpeedCoefficient", 1f,
            "legsAnimator", Make("Legs", position, body.transform).AddComponent<Animator>(),
            "headAnimator", Make("Head", position, body.transform).AddComponent<Animator>());

        var breaker = Make("Detritus", position, go.transform);
        // Range(2, 3) yields 2, 3 and 4, so the pieces are 0.2, 0.3 and 0.4 wide; the query is
        // lazy and runs once, at the ToList below.
        var pieces = Enumerable.Range(2, 3).Select(i => Part(breaker, 0.1f * i).gameObject.AddComponent<Detritus>());
        enemy.OnHugeDamage.AddListener(Add<DetritusBreaker>(breaker, "detritus", pieces.ToList(),
            "minDetritusNumber", 1, "randomDirForceMin", 0.5f, "randomDirForceMax", 1f,
            "damageForceMin", 0.1f, "damageForceMax", 0.2f).Release);
    }

    static DoorComp Door(Vector3 position, bool locked)
    {
        var go = Make("Door", position, null, "Door");
        Collider(go, 0.7f, true);
        Add<DoorColorUtil>(go, "color", locked ? Color.yellow : Color.blue, "parts", new[] { Part(go, 1) });
        // The 0.7 trigger on the door senses whoever comes near, while the 0.5 Block child sits on
        // the Solid layer, the layer the navmesh is given as enemySolid.
        return Add<DoorComp>(go, "locked", locked,
            "block", Collider(Make("Block", position, go.transform, "Solid"), 0.5f, false));
    }

    static KeyComp Key(Vector3 position)
    {
        var go = Trigger("KeyBody", position, Make("Key", position).transform).gameObject;
        Add<DoorColorUtil>(go, "color", Color.yellow, "parts", new[] { Part(go, 0.3f) });
        var key = go.AddComponent<KeyComp>();
        // No Animator is added here, so one must already be on the object from the components
        // added above; setting its pickup trigger then sends AnimEnd to the object.
        go.GetComponent<Animator>().AddEvent("pickup", "AnimEnd");
        return key;
    }

    static GameObject Make(string name, Vector3 position, Transform parent = null, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        // The parent is set first because the stub Transform stores position as an offset from the
        // parent at the moment it is set; setting position first would put the child at its
        // parent's position plus its world position.
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static CircleCollider2D Trigger(string name, Vector3 position, Transform parent = null) =>
        Collider(Make(name, position, parent), 0.3f, true);

    static CircleCollider2D Collider(GameObject go, float radius, bool trigger)
    {
        var collider = go.AddComponent<CircleCollider2D>();
        (collider.radius, collider.isTrigger) = (radius, trigger);
        return collider;
    }

    // A blank placeholder sprite on a child object.
    static SpriteRenderer Part(GameObject parent, float width)
    {
        var renderer = Make("Sprite", parent.transform.position, parent.transform).AddComponent<SpriteRenderer>();
        (renderer.sprite, renderer.size) = (new Sprite(), new Vector2(width, 0.2f));
        return renderer;
    }

    // Adds a component and sets its serialized fields: name, value, ...
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        // Fields come in name, value pairs; an odd count throws IndexOutOfRangeException on the
        // last name, and a name that is not a string throws InvalidCastException.
        for (var i = 0; i < fields.Length; i += 2)
        {
            Scene.Set(component, (string)fields[i], fields[i + 1]);
        }

        return component;
    }
}
