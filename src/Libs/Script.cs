using System;
using UnityEngine;

namespace Libs
{
    /// <summary>
    /// Logic hosted by a YcBehaviour, which calls these hooks from its own messages.
    /// </summary>
    public abstract class Script
    {
        public MonoBehaviour M;
        public Action Awake;
        public Action Start;
        public Action Update;
        public Action LateUpdate;
        public Action OnDestroy;

        public virtual void Init()
        {
        }
    }
}
