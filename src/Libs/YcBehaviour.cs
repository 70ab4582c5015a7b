/*
 * A MonoBehaviour base that lets any thread queue actions for Unity's main thread and offers
 * helpers for timing and spreading work. Invoke adds to a locked queue, and each LateUpdate drains
 * that queue under the same lock. A throwing action is logged and the drain continues with the
 * rest. Awake fills the shared static Root and runs UnityUtils field and property injection.
 * TimeTask and RunTaskList are coroutine helpers, and Call logs actions that run past a
 * millisecond limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;

#pragma warning disable 1591

namespace Libs
{
    /// <summary>
    /// 可调度调用的主线程方法队列 YcBehaviour
    /// </summary>
    public class YcBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Static, so one value is shared by every YcBehaviour; Awake assigns it only while it is
        /// still null.
        /// </summary>
        public static Transform Root;

        /// <summary>
        /// 可调度调用的主线程方法队列
        /// </summary>
        private readonly Queue<Action> _runnable = new Queue<Action>();

        /// <summary>
        /// task压入后台主线程调用队列
        /// </summary>
        /// <param name="task"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Invoke(Action task)
        {
            // This is the same lock RunActions takes, so an enqueue from a worker thread never
            // interleaves with a dequeue.
            lock (_runnable)
            {
                _runnable.Enqueue(task);
            }
        }

        /// <summary>
        /// Calls task once at once, then again every sec seconds for as long as it returns true;
        /// the coroutine ends when the GameObject is deactivated or destroyed.
        /// </summary>
        public void TimeTask(float sec, Func<bool> task)
        {
            StartCoroutine(_TimeTask(sec, task));
        }

        private IEnumerator _TimeTask(float sec, Func<bool> task)
        {
            while (task())
            {
                yield return new WaitForSeconds(sec);
            }
        }

        /// <summary>
        /// 逐帧执行调度队列的任务
        /// </summary>
        private void RunActions()
        {
            lock (_runnable)
            {
                // Count is re-checked on each pass, so an action queued from the main thread
                // during the drain runs in the same frame, since the lock is re-entrant. Other
                // threads calling Invoke wait until the drain ends.
                while (_runnable.Count != 0)
                {
                    Action action = _runnable.Dequeue();
                    try
                    {
                        if (action != null) action();
                    }
                    catch (Exception e)
                    {
                        if (action != null) MyDebuger.Debuger.LogError("Action!:" + action + "   " + e);
                    }
                }
            }
        }
        

        /// <summary>
        /// Must be started through StartCoroutine. Items are handled in order, and after any item
        /// that pushes elapsed time past ticks it waits one frame. DateTime ticks are 100 ns, so
        /// the default 100000 is 10 ms: with items costing 3 ms each, it yields after the fourth
        /// item (12 ms).
        /// </summary>
        public IEnumerator RunTaskList<T>(Action<T> action,List<T> datas,long ticks = 100000)
        {
            long start = DateTime.Now.Ticks;
            for (int i = 0; i < datas.Count; i++)
            {
                action(datas[i]);
                if (DateTime.Now.Ticks-start>ticks)
                {
                    yield return null;
                    start = DateTime.Now.Ticks;
                }
            }
        }

        protected virtual void Awake()
        {
            if (Root == null)
            {
                // Only the first instance to wake sets Root, the top of its hierarchy.
                Root = transform.root;
            }
            UnityUtils.InjectFields(this);
            UnityUtils.InjectProperties(this);
        }

        /// <summary>
        /// Queued actions therefore run after every Update in the frame, and only while this
        /// component is enabled.
        /// </summary>
        protected virtual void LateUpdate()
        {
            RunActions();
        }

        /// <summary>
        /// Runs action synchronously and reports it only when it takes longer than time ms (default
        /// 3). With error true, the message is logged as an Exception object rather than as a
        /// string. Exceptions thrown by action itself propagate uncaught.
        /// </summary>
        protected void Call(Action action, int time = 3, bool error = false)
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            action();
            if (sw.ElapsedMilliseconds > time)
            {
                if (!error)
                {
                    MyDebuger.Debuger.Log(string.Format(" {0}: {1}ms", GetType(), sw.ElapsedMilliseconds));
                }
                else
                {
                    try
                    {
                        throw new Exception(string.Format(" {0}: {1}ms", GetType(), sw.ElapsedMilliseconds));
                    }
                    catch (Exception ex)
                    {
                        MyDebuger.Debuger.Log(ex);
                    }
                }
            }
        }
    }
}
