using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug view of the live particle effects: every ParticleControl registers itself here on its
/// first use. Counts skip destroyed controls. Disabling particles hides their renderers; the
/// systems keep simulating, so effects still end and report as usual.
/// </summary>
public class DebugParticleCounter
{
    private readonly List<ParticleControl> _particleControls = new List<ParticleControl>();
    private bool _bParticlesDisabled;

    public void RegisterParticleControl(ParticleControl particleControl)
    {
        RemoveDestroyed();
        if (particleControl == null || _particleControls.Contains(particleControl))
        {
            return;
        }

        _particleControls.Add(particleControl);
        if (_bParticlesDisabled)
        {
            SetRenderersEnabled(particleControl, false);
        }
    }

    /// <summary>
    /// The live controls that have a main particle system.
    /// </summary>
    public int GetMainParticleSystemCount()
    {
        RemoveDestroyed();
        int count = 0;
        for (int i = 0; i < _particleControls.Count; ++i)
        {
            if (_particleControls[i].GetMainParticleSystem() != null)
            {
                count++;
            }
        }
        return count;
    }

    public int GetParticlesCount()
    {
        RemoveDestroyed();
        int count = 0;
        for (int i = 0; i < _particleControls.Count; ++i)
        {
            count += _particleControls[i].GetParticlesCount();
        }
        return count;
    }

    public bool IsParticlesDisable()
    {
        return _bParticlesDisabled;
    }

    public void DisableParticles(bool disable)
    {
        _bParticlesDisabled = disable;
        RemoveDestroyed();
        for (int i = 0; i < _particleControls.Count; ++i)
        {
            SetRenderersEnabled(_particleControls[i], !disable);
        }
    }

    private static void SetRenderersEnabled(ParticleControl particleControl, bool enabled)
    {
        Renderer[] renderers = particleControl.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].enabled = enabled;
        }
    }

    private void RemoveDestroyed()
    {
        // A destroyed control compares equal to null.
        _particleControls.RemoveAll(particleControl => particleControl == null);
    }
}
