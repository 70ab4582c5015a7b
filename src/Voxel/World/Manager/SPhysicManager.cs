/*
 * Each physics step collects the solid, collidable cells around every Actor. Colliders on cells no
 * longer wanted are deactivated and pooled, and newly wanted cells get a pooled or new collider.
 * This lets colliders follow the actors without new objects being created each step.
 */
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;

namespace Voxel.World.Manager
{
    /// <summary>
    /// Stands the world's solid blocks near each actor up as box colliders named "PhysicBlock",
    /// on the Ground layer, so that bodies stand on and bump into the blocks.
    /// </summary>
    public class SPhysicManager : MonoBehaviour
    {
        public int Range = 2;

        private readonly Dictionary<Vector3i, GameObject> _blocks = new Dictionary<Vector3i, GameObject>();
        private readonly Stack<GameObject> _free = new Stack<GameObject>();
        private UnityWorld _world;

        protected virtual void FixedUpdate()
        {
            if (_world == null) _world = FindObjectOfType<UnityWorld>();
            var wanted = new HashSet<Vector3i>();
            foreach (var actor in FindObjectsOfType<Actor>())
            {
                var cell = actor.transform.position.ObjectToWorld();
                // With Range 2 the box spans x and z from cell - 2 to cell + 2 and y from cell - 3
                // to cell + 3, which is 175 cells per actor.
                Vector3i.CubeLoop(cell - new Vector3i(Range, Range + 1, Range), cell + new Vector3i(Range + 1, Range + 2, Range + 1), p =>
                {
                    var state = _world.State[p];
                    // Cells flagged NoCollider are left out even when Solid is set.
                    if ((state & BlockState.Solid) != 0 && (state & BlockState.NoCollider) == 0) wanted.Add(p);
                });
            }
            // Iterates a copy because entries are removed from _blocks inside the loop.
            foreach (var pair in new List<KeyValuePair<Vector3i, GameObject>>(_blocks))
            {
                if (wanted.Contains(pair.Key)) continue;
                pair.Value.SetActive(false);
                _free.Push(pair.Value);
                _blocks.Remove(pair.Key);
            }
            foreach (var p in wanted)
            {
                if (_blocks.ContainsKey(p)) continue;
                var block = _free.Count > 0 ? _free.Pop() : NewBlock();
                block.transform.position = global::GameUtils.ToBlockCenter(p);
                block.SetActive(true);
                _blocks[p] = block;
            }
        }

        private GameObject NewBlock()
        {
            var block = new GameObject("PhysicBlock", typeof(BoxCollider));
            block.layer = LayerMask.NameToLayer("Ground");
            block.transform.parent = transform;
            return block;
        }
    }
}
