/*
 * Destroys its GameObject, or only deactivates it when OnlyDeactivate is set, once every particle
 * system found under it at Start has stopped; it checks every half second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ParticleAutoDestroyer : MonoBehaviour
{
    public bool OnlyDeactivate = false;
    List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
    void Start()
    {
        _particleSystems.AddRange(GetComponentsInChildren<ParticleSystem>());

        StartCoroutine(CheckIfAlive());
    }

    private IEnumerator CheckIfAlive()
    {
        // If no particle systems were found, the loop never runs and the object is left alone.
        while (_particleSystems.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);

            bool isAnyAlive = false;
            foreach (var ps in _particleSystems)
            {
                if (ps.IsAlive())
                {
                    isAnyAlive = true;
                    break;
                }
            }
            // One live system is enough to wait another 0.5 seconds.
            if (isAnyAlive) continue;

            if (OnlyDeactivate)
            {
                gameObject.SetActive(false);
                yield break;
            }

            Destroy(gameObject);
            yield break;
        }
    }
}
