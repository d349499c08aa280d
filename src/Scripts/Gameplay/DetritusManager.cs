/*
 * Acts as a scene singleton that instantiates BrokenDetritus prefabs as its own children; Instance
 * throws InvalidOperationException while no manager is registered.
 */
using System;
using UnityEngine;

public class DetritusManager : MonoBehaviour
{
    static DetritusManager _instance;

    [Header("References")]
    [SerializeField]
    BrokenDetritus BrokenDetritusPrefab;

    public static DetritusManager Instance =>
        _instance != null ? _instance : throw new InvalidOperationException();

    protected void Awake()
    {
        // A second manager destroys its own GameObject and leaves the first one registered.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    protected void OnDestroy()
    {
        // Clears the static only if this object registered, so a destroyed duplicate cannot
        // unregister the live manager.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static BrokenDetritus SpawnBrokenDetritus(Vector3 position,
        Quaternion rotation)
    {
        return Instantiate(Instance.BrokenDetritusPrefab, position, rotation,
            Instance.transform);
    }
}
