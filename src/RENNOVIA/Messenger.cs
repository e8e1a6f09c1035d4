/*
 * Keeps one static table from event name to a combined delegate. Every AddListener overload goes
 * through Add, which refuses a listener whose delegate type differs from the one stored and chains
 * it on with Delegate.Combine. RemoveListener goes through Remove, which deletes the entry when
 * its last listener leaves, so a second removal under that name throws. Broadcast fetches the
 * chain through Listeners, cast to its overload's callback type, and does nothing when the name is
 * absent. The table is public and shared by every caller, with no locking.
 */
using System;
using System.Collections.Generic;

namespace RENNOVIA
{
  /// <summary>
  /// The signature is the exact delegate type, so Callback&lt;int&gt; and Callback&lt;string&gt;
  /// under one name count as different signatures.
  /// </summary>
  public delegate void Callback();
  public delegate void Callback<T>(T arg1);
  public delegate void Callback<T, U>(T arg1, U arg2);
  public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
  public delegate void Callback<T, U, V, X>(T arg1, U arg2, V arg3, X arg4);

  /// <summary>
  /// Named events with typed listeners. An event keeps one signature; removing a listener of an
  /// event that is not registered throws, so callers check eventTable first.
  /// </summary>
  public static class Messenger
  {
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    static void Add(string eventType, Delegate listener)
    {
      Delegate current;
      if (eventTable.TryGetValue(eventType, out current) && current != null && current.GetType() != listener.GetType())
      {
        throw new InvalidOperationException(string.Format("Messenger: listener for '{0}' has signature {1}, the event has {2}", eventType, listener.GetType().Name, current.GetType().Name));
      }
      // Adding the same handler twice chains it twice, so each broadcast calls it twice and it
      // takes two removals to drop.
      eventTable[eventType] = Delegate.Combine(current, listener);
    }

    static void Remove(string eventType, Delegate listener)
    {
      Delegate current;
      if (!eventTable.TryGetValue(eventType, out current))
      {
        throw new InvalidOperationException("Messenger: no event '" + eventType + "' to remove a listener from");
      }
      // A handler that was never added leaves the chain as it was, with no error.
      current = Delegate.Remove(current, listener);
      if (current == null) eventTable.Remove(eventType);
      else eventTable[eventType] = current;
    }

    static T Listeners<T>(string eventType) where T : class
    {
      Delegate current;
      // The Broadcast overloads turn this null into no call at all.
      if (!eventTable.TryGetValue(eventType, out current)) return null;
      // With listeners added as Callback<int>, Broadcast<string> under that name fails this cast
      // and throws.
      T typed = current as T;
      if (typed == null)
      {
        throw new InvalidOperationException(string.Format("Messenger: broadcast of '{0}' as {1}, the event has {2}", eventType, typeof(T).Name, current.GetType().Name));
      }
      return typed;
    }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V, X>(string eventType, Callback<T, U, V, X> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V, X>(string eventType, Callback<T, U, V, X> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType) { Listeners<Callback>(eventType)?.Invoke(); }
    public static void Broadcast<T>(string eventType, T arg1) { Listeners<Callback<T>>(eventType)?.Invoke(arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Listeners<Callback<T, U>>(eventType)?.Invoke(arg1, arg2); }
    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Listeners<Callback<T, U, V>>(eventType)?.Invoke(arg1, arg2, arg3); }
    public static void Broadcast<T, U, V, X>(string eventType, T arg1, U arg2, V arg3, X arg4) { Listeners<Callback<T, U, V, X>>(eventType)?.Invoke(arg1, arg2, arg3, arg4); }
  }
}
