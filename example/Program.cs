/*
 * Plays the demo level for 60 ticks of 0.1 s and prints enemy events and any watched value that
 * changes. At tick 20 every enemy is hit for 30. From tick 21, every third tick moves the player
 * one cell right until x reaches 11: starting at 1.5, it takes ten steps and stops at 11.5.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// The start: a demo level with one of each thing, run and printed as the scripts play it.
Level.Load("#############\n#E...S......#\n#...........#\n#P.h.a.D.kLG#\n#############");
var (time, player) = (0f, Object.FindObjectsOfType<Player>()[0]);
void Say(string what) => Console.WriteLine($"{time:0.0}s {what}");

var enemies = Object.FindObjectsOfType<BasicEnemyComp>();
foreach (var enemy in enemies)
{
    var who = enemy.gameObject.name;
    enemy.OnAggro.AddListener(() => Say(who + " sees the player"));
    enemy.OnAttack.AddListener(() => Say(who + " attacks"));
    enemy.OnDamage.AddListener(() => Say(who + " is hit"));
    enemy.OnDeath.AddListener(() => Say(who + " dies"));
}

var watches = new (string what, Func<float> value)[]
{
    ("player health", () => player.Health),
    ("bullet splats", () => Object.FindObjectsOfType<AudioSource>().Length),
    ("pickups left", () => Object.FindObjectsOfType<Pickup>().Length),
    ("doors open", () => Object.FindObjectsOfType<Animator>().Count(a => a.GetBool("open")))
};
var seen = watches.Select(w => w.value()).ToArray();
// time grows after each tick's body, so output during tick n is stamped (n − 1) × 0.1 s; the hits
// of tick 20 print at 1.9s.
for (var tick = 1; tick <= 60; tick++, time += 0.1f)
{
    Scene.Run(0.1f);
    foreach (var enemy in tick == 20 ? enemies : new BasicEnemyComp[0])
    {
        enemy.Hit(30, enemy.transform.position, enemy.transform.position - player.transform.position);
    }

    if (tick > 20 && tick % 3 == 0 && player.transform.position.x < 11)
    {
        player.transform.position += new Vector3(1, 0);
    }

    for (var i = 0; i < watches.Length; i++)
    {
        if (watches[i].value() != seen[i])
        {
            Say($"{watches[i].what}: {seen[i] = watches[i].value()}");
        }
    }
}
