/*
 * Tracks a player's health, ammo per type and collected key colours. Health and ammo are clamped
 * on each change. Each ammo type's cap comes from the ammoTypes and maxAmmo arrays, matched by
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private float maxHealth;
    [SerializeField]
    private string[] ammoTypes;
    [SerializeField]
    private int[] maxAmmo;

    private float health_;
    private readonly Dictionary<string, int> ammo_ =
        new Dictionary<string, int>();
    private readonly List<Color> keys_ = new List<Color>();

    public float Health => health_;
    public float MaxHealth => maxHealth;
    public bool VisibleToAi => health_ > 0;

    void Awake()
    {
        health_ = maxHealth;
    }

    public void Hurt(float damage)
    {
        health_ = Math.Max(health_ - damage, 0);
    }

    public void Heal(float amount)
    {
        health_ = Math.Min(health_ + amount, maxHealth);
    }

    public int GetAmmo(string type)
    {
        return ammo_.GetValueOrDefault(type);
    }

    public int GetMaxAmmo(string type)
    {
        var index = Array.IndexOf(ammoTypes, type);
        // An unlisted type caps at 0. maxAmmo must be at least as long as ammoTypes.
        return index < 0 ? 0 : maxAmmo[index];
    }

    public void GainAmmo(string type, int amount)
    {
        // Example: with 8 held and a cap of 10, gaining 5 gives 10. An unlisted type always ends
        // at 0.
        ammo_[type] = Math.Min(GetAmmo(type) + amount, GetMaxAmmo(type));
    }

    public void AddKey(Color color)
    {
        keys_.Add(color);
        Debug.Log("Player got a key");
    }

    public void WinCondition()
    {
        Debug.Log("Level won");
    }
}
