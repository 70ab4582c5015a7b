/*
 * Measures elapsed time and managed-heap change for a named section with a Stopwatch. Results go
 * into UnityDebugInfo's TimeProfiler table keyed by name, or to the log when there is no instance.
 * Start reads the heap size and starts timing, Pause stops the clock without reporting, and End
 * reports and resets. TimeIt times a single delegate call, and DebugProxy wraps an object so each
 * call through it is logged before and after.
 */
using System;
using System.Diagnostics;
using MyDebuger;
using UnityEngine;

public class Profiler
{
    private Stopwatch sw;
    private string name;
    private long beforeMem;

    public Profiler(string name)
    {
        sw = new Stopwatch();

        this.name = name;
    }

    public Profiler()
    {
        sw = new Stopwatch();
    }

    public void Start(string name)
    {
        // A null name keeps the current one, and End clears it to null.
        if (name != null)
            this.name = name;

        beforeMem = GC.GetTotalMemory(false);
        // Start after Pause resumes timing, because a Stopwatch accumulates until Reset. beforeMem
        // is read again, though, so the memory figure covers only the latest stretch.
        sw.Start();
    }

    public void Pause()
    {
        sw.Stop();
    }

    public void End()
    {
        // The delta is in bytes and can be negative if a collection ran. The table shows it in
        // MiB, so 2097152 bytes becomes 2, while the log prints raw bytes.
        var now = GC.GetTotalMemory(false) - beforeMem;
        sw.Stop();
        if (UnityDebugInfo.Instance != null)
            UnityDebugInfo.Instance.TimeProfiler[name] = (sw.ElapsedMilliseconds) + "ms mem:" + now/1024f/1024f;
        else
            Debuger.Log(name + ":" + (sw.ElapsedMilliseconds) + "ms mem:" + now);
        name = null;
        sw.Reset();
    }

    public T TimeIt<T>(Func<T> runable, string name)
    {
        // Resetting first discards time left by an unfinished Start or Pause. If runable throws,
        // the stopwatch stays running and nothing is reported.
        sw.Reset();
        sw.Start();
        T ret=runable();
        sw.Stop();
        if (UnityDebugInfo.Instance != null)
            UnityDebugInfo.Instance.TimeProfiler[(runable.Method.GetBaseDefinition().Name)] = ((sw.ElapsedMilliseconds) + "ms");
        else
            Debuger.Log(runable.Method.GetBaseDefinition().Name + ":" + (sw.ElapsedMilliseconds) + "ms");
        return ret;
    }
}


public class DebugProxy<T> : System.Runtime.Remoting.Proxies.RealProxy
{
    private readonly T _instance;

    private DebugProxy(T instance)
        : base(typeof(T))
    {
        _instance = instance;
    }

    public static T Create(T instance)
    {
        // GetTransparentProxy returns an object typed as T whose calls all go through Invoke.
        // RealProxy needs T to be an interface or a MarshalByRefObject.
        return (T)(new DebugProxy<T>(instance)).GetTransparentProxy();
    }

    public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
    {
        var methodCall = msg as System.Runtime.Remoting.Messaging.IMethodCallMessage;
        var methodInfo = methodCall.MethodBase as System.Reflection.MethodInfo;

        try
        {
            Console.WriteLine("Before invoke: " + methodInfo.Name);

            var result = methodInfo.Invoke(_instance, methodCall.InArgs);
            Console.WriteLine("After invoke: " + methodInfo.Name);
            return new System.Runtime.Remoting.Messaging.ReturnMessage(result, null, 0, methodCall.LogicalCallContext, methodCall);
        }
        catch (Exception e)
        {
            Console.WriteLine("Exception: " + e);
            // Reflection wraps exceptions from the target in TargetInvocationException. Unwrapping
            // it hands the original exception back to the proxy's caller.
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
                return new System.Runtime.Remoting.Messaging.ReturnMessage(e.InnerException, msg as System.Runtime.Remoting.Messaging.IMethodCallMessage);
            else
                return new System.Runtime.Remoting.Messaging.ReturnMessage(e, msg as System.Runtime.Remoting.Messaging.IMethodCallMessage);
        }
    }
}
