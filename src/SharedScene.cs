/*
 * Subscribes two debug toolbar events on Start and unsubscribes them on destroy, each only while
 * the Singleton is valid; both handlers are empty.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SharedScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (Singleton.IsValid)
        {
            Singleton.EventManager.AddListener<DebugToolbar.Events.EventPlusMinus>(OnDebugPlusMinus);
            Singleton.EventManager.AddListener<DebugToolbar.Events.EventDice>(OnDebugDice);
        }
    }

    void OnDestroy()
    {
        // Removing the same handlers that Start added stops the event manager from calling into
        // this object after it is destroyed.
        if (Singleton.IsValid)
        {
            Singleton.EventManager.RemoveListener<DebugToolbar.Events.EventPlusMinus>(OnDebugPlusMinus);
            Singleton.EventManager.RemoveListener<DebugToolbar.Events.EventDice>(OnDebugDice);
        }
    }

    private void OnDebugPlusMinus(DebugToolbar.Events.EventPlusMinus eventPlusMinus)
    {

    }

    private void OnDebugDice(DebugToolbar.Events.EventDice evt)
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
