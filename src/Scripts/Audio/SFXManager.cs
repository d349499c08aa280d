/*
 * Holds the single live SFXManager and clones its prefab AudioSource at a world position for each
 * sound. Awake destroys any later copy, and Instance throws InvalidOperationException while no
 * manager exists.
 */
using System;
using UnityEngine;

public class SFXManager : MonoBehaviour
{
    static SFXManager _instance;

    [Header("References")]
    [SerializeField]
    AudioSource SoundPrefab;

    public static SFXManager Instance =>
        _instance != null ? _instance : throw new InvalidOperationException();

    protected void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    protected void OnDestroy()
    {
        // Checked so that destroying a duplicate does not clear the live instance.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static AudioSource CreateSound(Vector3 position, AudioClip clip)
    {
        var sound = Instantiate(Instance.SoundPrefab, position,
            Quaternion.identity, Instance.transform);
        sound.clip = clip;
        return sound;
    }
}
