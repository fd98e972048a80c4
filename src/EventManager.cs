using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide publish/subscribe keyed by the event's type. Any type can be an event, enums
/// included. Dispatch is synchronous and runs over a copy of the listener list, so listeners may
/// add or remove listeners while an event is raised.
/// </summary>
public class EventManager : BaseSingletonObject
{
    public delegate void EventDelegate<T>(T e);

    private readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

    protected override void DeinitInternal()
    {
        _listeners.Clear();
        base.DeinitInternal();
    }

    /// <summary>
    /// A listener already added for T is not added twice.
    /// </summary>
    public void AddListener<T>(EventDelegate<T> listener)
    {
        if (listener == null)
        {
            return;
        }

        List<Delegate> listeners;
        if (!_listeners.TryGetValue(typeof(T), out listeners))
        {
            listeners = new List<Delegate>();
            _listeners.Add(typeof(T), listeners);
        }

        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void RemoveListener<T>(EventDelegate<T> listener)
    {
        List<Delegate> listeners;
        if (listener != null && _listeners.TryGetValue(typeof(T), out listeners))
        {
            listeners.Remove(listener);
        }
    }

    /// <summary>
    /// Calls every listener of T that was added when the call began; with none it does nothing.
    /// </summary>
    public void Raise<T>(T e)
    {
        List<Delegate> listeners;
        if (!_listeners.TryGetValue(typeof(T), out listeners) || listeners.Count == 0)
        {
            return;
        }

        Delegate[] snapshot = listeners.ToArray();
        for (int i = 0; i < snapshot.Length; ++i)
        {
            ((EventDelegate<T>)snapshot[i])(e);
        }
    }
}
