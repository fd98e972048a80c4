/*
 * Wraps the ParticleSystem on its own object with lazy setup, playback control and self-removal.
 * Init runs once, on whichever of Start, Play, Simulate or Stop comes first, caching the system
 * and registering with the debug particle counter. Play and Stop set a destroy flag that Update
 * checks every frame, and START, STOP and DESTROY are announced through OnParticleStateChange.
 */
using UnityEngine;

public class ParticleControl : MonoBehaviour
{
    public enum ParticleStateEnum
    {
        START,
        STOP,
        DESTROY
    }

    public delegate void ParticleStateEvent(ParticleStateEnum state);
    /// <summary>
    /// Starts with an empty delegate, so the state calls need no null check.
    /// </summary>
    public ParticleStateEvent OnParticleStateChange = delegate { };

    public ParticleManager.ParticleType particleType;
    
    // when need to rotate intance so some shut no longer exists
    public float fAngleCorrection = 0.0f;
    public bool playAfterInit = false;

    protected ParticleSystem mainParticleSystem;

    protected bool _bInitialized = false;
    protected bool _bDestroyAfterPlaying = false;
    

    /// <summary>
    /// If Play was called right after instantiation, before Start, the object is already
    /// initialised and Init is not repeated.
    /// </summary>
    protected virtual void Start()
    {
        if (!_bInitialized)
        {
            Init();
        }

        if (playAfterInit)
            Play();
    }

    protected virtual void Init()
    {
        mainParticleSystem = GetComponent<ParticleSystem>();

        Singleton.DebugManager.DebugParticleCounter.RegisterParticleControl( this );

        _bInitialized = true;
    }

    protected virtual void Update()
    {
        // With the flag set, DESTROY is raised and the object removed on the first frame that
        // IsPlaying reports false.
        if (_bDestroyAfterPlaying && !IsPlaying())
        {
            OnParticleStateChange( ParticleStateEnum.DESTROY );
            Destroy(gameObject);
        }
    }
    
    // plays the particle
    // playbackSpeed influences emission and velocity
    public void Play(float playbackSpeed = 1, bool destroyAfterPlaying = false)
    {
        if (!_bInitialized)
        {
            Init();
        }
        // Without a ParticleSystem the call ends here, so no START is raised and the destroy flag
        // keeps its old value.
        if (mainParticleSystem == null)
            return;

        // MainModule is a struct, but its setters write through to the system, so setting the copy
        // changes the real simulation speed.
        ParticleSystem.MainModule mainParticleSystem_MainModule = mainParticleSystem.main; 
        mainParticleSystem_MainModule.simulationSpeed = playbackSpeed;

        mainParticleSystem.Play();

        _bDestroyAfterPlaying = destroyAfterPlaying;

        OnParticleStateChange( ParticleStateEnum.START );
    }

    public void Simulate(float fSimulateT)
    {
        if (!_bInitialized)
        {
            Init();
        }
        if (mainParticleSystem == null)
            return;

        mainParticleSystem.Simulate(fSimulateT);
    }

    /// <summary>
    /// Defaults to destroying: a plain Stop() lets Update remove the object once playback ends;
    /// pass false to keep it.
    /// </summary>
    public void Stop(bool destroyAfterPlaying = true)
    {
        if (!_bInitialized)
        {
            Init();
        }
        if (mainParticleSystem == null)
            return;

        mainParticleSystem.Stop();

        _bDestroyAfterPlaying = destroyAfterPlaying;

        OnParticleStateChange( ParticleStateEnum.STOP );
    }

    public bool IsPlaying()
    {
        if (!_bInitialized)
            return false;

        if (mainParticleSystem == null)
            return false;

        return mainParticleSystem.isPlaying;
    }

    public ParticleSystem GetMainParticleSystem()
    {
        return mainParticleSystem;
    }

    public ParticleSystem[] GetAllChildsParticleSystems()
    {
        ParticleSystem[] aParticleSystems = GetComponentsInChildren<ParticleSystem>();

        return aParticleSystems;
    }

    public void ApplyRotation()
    {
        // When bullet is rotated
        transform.localRotation  = Quaternion.Euler(-90f + fAngleCorrection, 90f, -90f);
    }

    public int GetParticlesCount()
    {
        ParticleSystem[] aParticleSystems = GetAllChildsParticleSystems();
        int iCounterOfParticles = 0;
        // Adds the main system to all children. GetComponentsInChildren also returns the component
        // on this object, so the main system is skipped there and counted once.
        if(mainParticleSystem != null)
        {
            iCounterOfParticles = mainParticleSystem.particleCount;
        }
        foreach (var childPartSys in aParticleSystems)
        {
            if (childPartSys == mainParticleSystem)
                continue;
            iCounterOfParticles += childPartSys.particleCount;
        }
        return iCounterOfParticles;
    }
}
