/*
 * Scales every child particle system in x and y, keeping z at 1; Initialize must run first because
 * it fills the cached list ChangeScale walks.
 */
using UnityEngine;

public class scr_puppetParticle : MonoBehaviour {

    ParticleSystem[] particleSystems;

    public void Initialize(float scale) {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        ChangeScale(scale);
    }

    public void ChangeScale(float to) {
        for (int i = 0; i < particleSystems.Length; i++) {
            if (particleSystems[i] == null) continue;

            particleSystems[i].transform.localScale = new Vector3(to, to, 1);
        }
    }
}
