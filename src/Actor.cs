/*
 * Keeps a physics object's voxel-world cell and chunk in step with its transform, raising events
 * when either changes. Each FixedUpdate calls UpdatePosition, which converts the transform
 * position and copies position and rotation into Info, then enables gravity only while the current
 * chunk is Ready. Init places the transform from Info.
 */
using Libs;
using Libs.Unity;
using UnityEngine;

using Voxel;
using Voxel.World;

using Voxel.Math;
using Libs.Unity.Attributes;

[System.Serializable, AddComponentMenu("Actor/Actor"), RequireComponent(typeof(Rigidbody)), RequireComponent(typeof(Collision))]
public class Actor : YcBehaviour
{
	[System.Serializable]
	public class ActorInfo
	{
		public int Type;
		public int Id;
		public Vector3 Position;
		public Quaternion Rotation;
	}
	
	[HideInInspector]
	public ActorInfo Info;
	
	#region UnityWorld
	
	[MonoBean]
	protected UnityWorld _world;
	
	[MonoBean, System.NonSerialized]
	protected ActorManager ActorManager;
	
	#endregion
	
	private Collider _collider;
	
	#region Position & Chunk
	
	public event System.Action<Vector3i, Vector3i> PositionChanged;
	public event System.Action ChunkChanged;
	
	private Vector3i _position;

	public Vector3i Position
	{
		get { return _position; }
		set 
		{
			if (_position == value) return;
			// Handlers receive the old and new cell before _position is overwritten.
			if (this.PositionChanged != null) {
				this.PositionChanged(_position, value);
			}
			_position = value;
			
			// The modulo is wrapped to stay non-negative, so with ChunkX 16 an x of -3 gives
			// offset 13 and chunk origin -16, not 0.
			Vector3i offset = new Vector3i((_position.x % Config.ChunkX + Config.ChunkX) % Config.ChunkX, _position.y, (_position.z % Config.ChunkZ + Config.ChunkZ) % Config.ChunkZ);
			CurrentChunk = new Vector2i(_position.x - offset.x, _position.z - offset.z);
		}
	}
	
	private Vector2i _currentChunk;

	public Vector2i CurrentChunk
	{
		get { return _currentChunk; }
		set {
			// ChunkChanged fires only when the origin differs, so moves within one chunk raise
			// nothing.
			if (_currentChunk == value) return;
			_currentChunk = value;
			if (this.ChunkChanged != null) {
				this.ChunkChanged();
			}
		}
	}
	
	#endregion
	
	public virtual void UpdatePosition()
	{
		Position = GameUtils.ObjectToWorld(transform.position);
		Info.Position = transform.position;
		Info.Rotation = transform.rotation;
	}

	protected virtual void FixedUpdate()
	{
		UpdatePosition();

		if (!_world.World.Chunk[CurrentChunk].Ready)
		{
			rigidbody.useGravity = false;
		}
		else
		{
			rigidbody.useGravity = true;
		}
	}

	public virtual void Init()
	{
		transform.position = Info.Position;
		transform.rotation = Info.Rotation;
	}
}
