/*
 * Base for analytics back ends. A static registry maps each service type to its instance, and
 * Event<T> looks up the instance registered for T and hands it the event. Subclasses implement
 * ProcessEvent and can hook application quit and pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractAnalyticsService : MonoBehaviour
{
    public static bool isCheater = false;

    protected static Dictionary<Type, AbstractAnalyticsService> services = new Dictionary<Type, AbstractAnalyticsService>();

    [SerializeField] protected bool debug;

    public abstract Enum eventType { get; }

    public static AbstractAnalyticsService GetService(Type serviceClass)
    {
        // The dictionary indexer throws KeyNotFoundException when no service is registered for the
        // type. GetService<T> also returns null if the stored service is not a T.
        return services[serviceClass];
    }

    public static T GetService<T>(Type serviceClass) where T : AbstractAnalyticsService
    {
        return services[serviceClass] as T;
    }

    public static void Event<T>(GAEvent e) where T : AbstractAnalyticsService
    {
        GetService(typeof(T)).ProcessEvent(e);
    }

    public abstract void ProcessEvent(GAEvent e);

    protected virtual void QuitApplication() { }
    protected virtual void PauseApplication() { }

    private void OnApplicationQuit()
    {
        QuitApplication();
    }

    private void OnApplicationPause()
    {
        PauseApplication();
    }

    protected void DebugLog(string debugString)
    {
        if (debug)
        {
            Debug.LogError(string.Format("[{0}] : {1}", GetType(), debugString));
        }
    }
}
