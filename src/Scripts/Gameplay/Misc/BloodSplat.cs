/*
 * Destroys its own GameObject three seconds after Start.
 */
using UnityEngine;

public class BloodSplat : MonoBehaviour
{
    void DestroyThis()
    {
        Destroy(gameObject);
    }

    void Start()
    {
        InvokeRepeating("DestroyThis", 3f, 1f);
    }
}
