/*
 * Keeps the game camera reference and the scene's camera operator in step with scene loads: at
 * each load's BEGIN phase it finds the object named MainCamera, then finds a BaseCameraOperator
 * and initialises it with that camera.
 */
using System;
using UnityEngine;

public class CameraManager : BaseSingletonObject
{
    public BaseCamera GameCamera;

    public BaseCamera GUICamera;

    public BaseCameraOperator CurrentCameraOperator
    {
        get;
        private set;
    }

    ~CameraManager()
    {
    }

    protected override void InitInternal()
    {
        base.InitInternal();
        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
    }

    protected override void DeinitInternal()
    {
        // Unsubscribes only while the singleton is still valid.
        if (Singleton.IsValid)
        {
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
        }
        base.DeinitInternal();
    }

    private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
        // Only the first load phase (BEGIN) triggers a refresh; later phases are ignored.
        if (phase != ScenesManager.LevelStatePhase.BEGIN)
        {
            return;
        }
        RefreshCameraReferences();
        // Only the first operator found is initialised if a scene has several.
        CurrentCameraOperator = UnityEngine.Object.FindObjectOfType<BaseCameraOperator>();
        if (CurrentCameraOperator != null)
        {
            CurrentCameraOperator.Initialize(GameCamera);
        }
        else
        {
            Debug.Log("Can't find camera operator on this scene: " + sceneType);
        }
    }

    /// <summary>
    /// If no object named MainCamera exists, GameCamera keeps its previous value.
    /// </summary>
    public void RefreshCameraReferences()
    {
        GameObject gameObject = GameObject.Find("MainCamera");
        if (gameObject != null)
        {
            GameCamera = gameObject.GetComponent<BaseCamera>();
        }
    }
}
