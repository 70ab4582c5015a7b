/*
 * Generic component that forwards Unity lifecycle callbacks to a plain Script object of type T,
 * whose optional delegates carry the behaviour. The Script is created and initialised in the
 * constructor, then initialised again in Awake and given this component as M. That happens before
 * base injection and before its Awake delegate fires. Each forwarding call skips a null delegate.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Libs
{
    /// <summary>
    /// Would-Be View
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class YcBehaviour<T> : YcBehaviour where T:Script,new() 
    {
        [HideInInspector]
        public T Script;
        
        protected YcBehaviour()
        {
            Script = new T();
            Script.Init();
        }

        protected override void Awake()
        {
            Script.Init();
            Script.M = this;
            
            base.Awake();
            if (Script.Awake != null) Script.Awake();
        }

        protected virtual void Start()
        {
            if (Script.Start != null) Script.Start();
        }

        protected virtual void Update() 
        {
            if (Script.Update != null) Script.Update();
        }

        protected override void LateUpdate()
        {
            // The base runs first, so actions queued through Invoke run before the Script's
            // LateUpdate delegate.
            base.LateUpdate();
            if (Script.LateUpdate != null) Script.LateUpdate();
        }

        protected  void OnDestroy()
        {
            if (Script.OnDestroy != null) Script.OnDestroy();
        }
    }
}
