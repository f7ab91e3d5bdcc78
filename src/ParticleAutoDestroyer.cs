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
        while (_particleSystems.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);

            bool isAllEnded = false;
            foreach (var ps in _particleSystems)
            {
                if (ps.IsAlive())
                {
                    isAllEnded = true;
                    break;
                }
            }
            if (isAllEnded) continue;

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
