/*
 * Destroys its game object once the attached particle system is no longer alive.
 */
using UnityEngine;

public class FXAutoDestroy : MonoBehaviour
{
    ParticleSystem ps;

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (!ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
