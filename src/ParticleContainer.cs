/*
 * Keeps an editor-filled list of particle prefabs and hands out fresh copies of them by particle
 * type. Start records each prefab's particleType in a parallel array and warns about any entry
 * without a ParticleControl, and GetParticleInstance is the lookup used at run time.
 */
using UnityEngine;

public class ParticleContainer : MonoBehaviour 
{
    // Assign your particles in the editor
    public GameObject[] particles;
    private ParticleManager.ParticleType[] availableParticles;
    const string sParticlesPath = "Resources/Prefabs/Particles/DynamiclySpawnable";

    private void Start()
    {
        availableParticles = new ParticleManager.ParticleType[particles.Length];
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleControl pC = particles[i].GetComponent<ParticleControl>();
            if(pC != null)
            {
                availableParticles[i] = pC.particleType;
            }
            else
            {
                Debug.LogWarning("Particle[" + i + "] hasn't got ParticleControl component !!!");
            }
        }
    }

    //Metoda wywolywana w ParticleManager produkuje ParticleControl z particle klas w ShareScene.prefab
    public ParticleControl GetParticleInstance(ParticleManager.ParticleType particleType)
    {
        // Prefabs are scanned in order and the first one of a matching type is cloned, so later
        // duplicates are never returned. When nothing matches, an error is logged and null comes
        // back, which callers must handle.
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleControl pC = particles[i].GetComponent<ParticleControl>();
            if (pC != null &&
                pC.particleType == particleType)
            {
                pC = GameObject.Instantiate( particles[i] ).GetComponent< ParticleControl >();
                return pC;
            }
        }

        Debug.LogError("No such particle. Did you attach " + particleType.ToString() + " to ShareScene?");
        return null;
    }
}
