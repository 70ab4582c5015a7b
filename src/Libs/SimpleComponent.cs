/*
 * Runs the base wake-up setup, then disables itself so Unity skips its per-frame callbacks.
 */
using MyDebuger;
using UnityEngine;

namespace Libs
{
    public class SimpleComponent : YcBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            enabled = false;
        }
    }
}
