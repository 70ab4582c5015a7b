/*
 * Updates the actor's block position and saved info from its local transform rather than from
 * world coordinates.
 */
using Voxel.Math;
using Voxel.World;

public class MapActor:Actor
{
 

    public override void UpdatePosition()
    {
        Vector3i pos = GameUtils.ObjectToWorld(transform.localPosition);
        Position = pos;
        Info.Position = transform.localPosition;
        Info.Rotation = transform.rotation;
    }

  
}
