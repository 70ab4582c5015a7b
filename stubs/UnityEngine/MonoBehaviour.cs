// Stand-in for Unity's MonoBehaviour and coroutine types (the Unity engine is not here).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string method, object value = null)
        {
            var m = Engine.FindMethod(GetType(), method);
            var routine = m == null ? null : (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            if (routine == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
            var co = StartCoroutine(routine);
            if (co != null) co.methodName = method;
            return co;
        }
        public void StopCoroutine(string method) { Engine.StopCoroutines(this, c => c.methodName == method); }

        public void Invoke(string method, float time) { StartCoroutine(Invoker(method, time, -1)).methodName = "Invoke:" + method; }
        IEnumerator Invoker(string method, float time, float repeat)
        {
            if (time > 0) yield return new WaitForSeconds(time); else yield return null;
            do
            {
                // A disabled behaviour skips the call in this stub, while Unity still runs pending
                // Invoke calls on a disabled MonoBehaviour.
                if (enabled) Engine.Call(this, method, null);
                if (repeat < 0) yield break;
                yield return new WaitForSeconds(repeat);
            } while (true);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal int yieldFrame, yieldPhase;
        internal float resumeTime;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
