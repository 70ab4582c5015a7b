/*
 * Adds a speed cap and a ground test to Actor's physics step. Each FixedUpdate scales the
 * rigidbody velocity down to MaxSpeed, then stores in Ground whether a block with a collider lies
 * under the collider's footprint.
 */
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

public class Creature : Actor
{
    public bool Ground;
    public float MaxSpeed = 10f;

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // Comparing squared magnitudes avoids a square root, and scaling the normalized vector
        // keeps the direction.
        if (rigidbody.velocity.sqrMagnitude > MaxSpeed*MaxSpeed)
        {
            rigidbody.velocity = rigidbody.velocity.normalized*MaxSpeed;
        }

        Ground = CheckGround();
    }

    /// <summary>
    ///    检查生物是否在地上
    /// </summary>
    public bool CheckGround()
    {
        var bounds = collider.bounds;
        //比Box本身小一点，以免误判
        bounds.extents -= new Vector3(0.2f, 0, 0.2f);

        // The feet must be within 0.1 of a whole block height: min.y 5.05 passes with y = 5, but
        // 5.3 fails, so a creature between layers is not grounded.
        if (Mathf.Abs(bounds.min.y - Mathf.RoundToInt(bounds.min.y)) > 0.1f)
        {
            return false;
        }

        var min = new Vector2i(Mathf.FloorToInt(bounds.min.x), Mathf.FloorToInt(bounds.min.z));
        var max = new Vector2i(Mathf.FloorToInt(bounds.max.x), Mathf.FloorToInt(bounds.max.z));


        var y = Mathf.RoundToInt(bounds.min.y);
        // Each block column under the shrunken footprint is tested one layer below the feet. Any
        // nonzero state without NoCollider counts as ground.
        for (var x = min.x; x <= max.x; x++)
        {
            for (var z = min.y; z <= max.y; z++)
            {
                var pos = new Vector3i(x, y - 1, z);
                var state = _world.State[pos];
                if (state > 0 && !state.HasFlag(BlockState.NoCollider))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
