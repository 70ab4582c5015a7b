using System;
using System.Collections.Generic;

/// <summary>
/// Posts events by their type: every handler registered for a type gets every post of it and
/// filters it itself.
/// </summary>
public class EventManager
{
    public static readonly EventManager Instance = new EventManager();

    private readonly Dictionary<Type, Delegate> _handlers = new Dictionary<Type, Delegate>();

    public void Register<T>(Action<T> handler)
    {
        Delegate current;
        _handlers.TryGetValue(typeof(T), out current);
        _handlers[typeof(T)] = Delegate.Combine(current, handler);
    }

    public void Unregister<T>(Action<T> handler)
    {
        Delegate current;
        if (_handlers.TryGetValue(typeof(T), out current))
            _handlers[typeof(T)] = Delegate.Remove(current, handler);
    }

    public void Post<T>(T data)
    {
        Delegate current;
        if (_handlers.TryGetValue(typeof(T), out current) && current != null)
            ((Action<T>)current)(data);
    }
}
