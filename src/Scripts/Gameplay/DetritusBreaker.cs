/*
 * Keeps a list of Detritus pieces, shuffled by Utility.Shuffle in Awake, and breaks one per
 * Release call, taken from the end of the list, until only minDetritusNumber remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DetritusBreaker : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private List<Detritus> detritus;
    [SerializeField]
    private int minDetritusNumber;
    [SerializeField]
    private float randomDirForceMin;
    [SerializeField]
    private float randomDirForceMax;
    [SerializeField]
    private float damageForceMin;
    [SerializeField]
    private float damageForceMax;

    void Awake()
    {
        Utility.Shuffle(detritus);
    }

    public void Release(Vector3 force)
    {
        // The impulse is a random-direction push with magnitude between randomDirForceMin and
        // randomDirForceMax, plus the incoming force scaled by a random factor between
        // damageForceMin and damageForceMax.
        var randomDir = (Vector3)Utility.AngleToVector2(
                UnityEngine.Random.Range(0f, 2f * Mathf.PI))
            * UnityEngine.Random.Range(randomDirForceMin, randomDirForceMax);
        var finalDir = force * UnityEngine.Random.Range(damageForceMin,
            damageForceMax);
        // For example, 5 pieces with a minimum of 2 allow three Release calls to break a piece;
        // later calls do nothing.
        if (detritus.Count <= minDetritusNumber)
        {
            return;
        }

        var index = detritus.Count - 1;
        var det = detritus[index];
        detritus.RemoveAt(index);
        det.Break(randomDir + finalDir);
    }
}
