/*
 * Base for objects with an init and teardown lifecycle; calling Initialize again first runs the
 * subclass teardown, then re-runs its setup.
 */
using UnityEngine;

public class BaseSingletonObject {

    protected bool bInited;

	public BaseSingletonObject()
    {
	}

	public void Initialize() 
    {
        if (bInited)
        {
            DeinitInternal();
        }
		
		InitInternal();
        bInited = true;
	}

    public void Deinitialize()
    {
        DeinitInternal();

        bInited = false;
    }

    protected virtual void InitInternal()
    {
    }

    protected virtual void DeinitInternal()
    {
    }
}
