using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

/// <summary>
/// Keeps the native library's loaded chunks to the areas around the actors it holds (and any
/// centres given to UpdateArea): every chunk within an actor's area, in chunks, is added through
/// the library, and the chunks it added that fall outside every area are removed.
/// </summary>
public class ActorManager : MonoBehaviour
{
    /// <summary>
    /// The largest area, in chunks, any actor or centre may ask for.
    /// </summary>
    public int MaxRange = 12;

    private readonly Dictionary<Component, int> _actors = new Dictionary<Component, int>();
    private readonly Dictionary<Component, Vector2i> _seen = new Dictionary<Component, Vector2i>();
    private List<KeyValuePair<GameObject, int>> _centres = new List<KeyValuePair<GameObject, int>>();
    private readonly HashSet<Vector2i> _loaded = new HashSet<Vector2i>();

    /// <summary>
    /// Holds actor with the given area (replacing its earlier one). Its chunks load on the next
    /// update, or on UpdateArea.
    /// </summary>
    public void Add(Component actor, int area)
    {
        _actors[actor] = area;
        _seen.Remove(actor);
    }

    /// <summary>
    /// Loads the areas of the actors alone, dropping the centres given before.
    /// </summary>
    public void UpdateArea()
    {
        _centres = new List<KeyValuePair<GameObject, int>>();
        Refresh();
    }

    /// <summary>
    /// Loads the areas of the actors and of these centres (object, area in chunks), which are
    /// kept until the next UpdateArea.
    /// </summary>
    public void UpdateArea(List<KeyValuePair<GameObject, int>> centres)
    {
        _centres = new List<KeyValuePair<GameObject, int>>(centres);
        Refresh();
    }

    private void Update()
    {
        foreach (var actor in new List<Component>(_actors.Keys))
        {
            Vector2i seen;
            if (actor == null || !_seen.TryGetValue(actor, out seen) || seen != ChunkOf(actor.transform.position))
            {
                Refresh();
                return;
            }
        }
    }

    private static Vector2i ChunkOf(Vector3 position)
    {
        return GameUtils.ToChunkPos(GameUtils.ObjectToWorld(position));
    }

    private void Refresh()
    {
        if (Dll.Instance == null) return;
        var wanted = new HashSet<Vector2i>();
        var order = new List<Vector2i>();
        _seen.Clear();
        foreach (var pair in new List<KeyValuePair<Component, int>>(_actors))
        {
            if (pair.Key == null)
            {
                _actors.Remove(pair.Key);
                continue;
            }
            Vector2i chunk = ChunkOf(pair.Key.transform.position);
            _seen[pair.Key] = chunk;
            if (order.Count == 0) Dll.Instance.SetCenterChunk(chunk.x, chunk.y);
            Around(chunk, pair.Value, wanted, order);
        }
        foreach (var pair in _centres)
        {
            if (pair.Key != null) Around(ChunkOf(pair.Key.transform.position), pair.Value, wanted, order);
        }
        foreach (var pos in new List<Vector2i>(_loaded))
        {
            if (wanted.Contains(pos)) continue;
            _loaded.Remove(pos);
            var ptr = Dll.Instance.GetChunk(pos.x, 0, pos.y);
            if (ptr != System.IntPtr.Zero) Dll.Instance.RemoveChunk(ptr);
        }
        foreach (var pos in order)
        {
            if (_loaded.Add(pos)) Dll.Instance.AddChunk(pos.x, pos.y);
        }
    }

    /// <summary>
    /// Adds the origins of the chunks within area chunks of centre, nearest first.
    /// </summary>
    private void Around(Vector2i centre, int area, HashSet<Vector2i> wanted, List<Vector2i> order)
    {
        area = Mathf.Clamp(area, 0, MaxRange);
        for (int r = 0; r <= area; r++)
        {
            for (int i = -r; i <= r; i++)
            {
                for (int j = -r; j <= r; j++)
                {
                    if (Mathf.Max(Mathf.Abs(i), Mathf.Abs(j)) != r) continue;
                    var pos = new Vector2i(centre.x + i * Config.ChunkX, centre.y + j * Config.ChunkZ);
                    if (wanted.Add(pos)) order.Add(pos);
                }
            }
        }
    }

    [Serializable]
    public class KeptAnimal
    {
        public string Name;
        public Vector3 Position;
    }

    /// <summary>
    /// How many wild animals CreateAnimals brings around a place, and how far from it.
    /// </summary>
    public int WildAnimals = 4;
    public int WildRange = 12;

    private List<KeptAnimal> _kept;
    private readonly Dictionary<KeptAnimal, GameObject> _keptObjects = new Dictionary<KeptAnimal, GameObject>();
    private readonly HashSet<GameObject> _npcs = new HashSet<GameObject>();

    private List<KeptAnimal> Kept
    {
        get { return _kept ?? (_kept = Pref.HasKey("Animals") ? Pref.GetObj<List<KeptAnimal>>("Animals") : new List<KeptAnimal>()); }
    }

    /// <summary>
    /// Puts the animal named name from its pool on the block at position and keeps it, so it comes
    /// back next run; loaded is set when it is one being brought back, which is kept already.
    /// </summary>
    public void AddPrefab(Vector3i position, string name, bool loaded)
    {
        var kept = new KeptAnimal {Name = name, Position = (Vector3) position + new Vector3(0.5f, 0, 0.5f)};
        if (!loaded)
        {
            Kept.Add(kept);
            Pref.SetObj("Animals", Kept);
        }
        Spawn(kept);
    }

    /// <summary>
    /// Brings the kept animals within distance of xz that are not in the world back into it.
    /// </summary>
    public void LoadAnimal(Vector2 xz, float distance)
    {
        foreach (var kept in Kept)
        {
            GameObject go;
            if (_keptObjects.TryGetValue(kept, out go) && go.activeSelf && go.transform.parent == null) continue;
            if (Vector2.Distance(xz, new Vector2(kept.Position.x, kept.Position.z)) <= distance) Spawn(kept);
        }
    }

    /// <summary>
    /// Brings wild animals from the pools onto the ground WildRange away from position.
    /// </summary>
    public void CreateAnimals(Vector3 position)
    {
        SpawnAround<Animal>(new Vector2(position.x, position.z), WildRange, WildAnimals);
    }

    /// <summary>
    /// Puts the villagers that were put away back in their pools, then brings every pooled
    /// villager onto the ground distance away from xz.
    /// </summary>
    public void LoadNpcs(Vector2 xz, float distance)
    {
        foreach (var npc in _npcs) if (npc != null && !npc.activeSelf) GameObjectManager.Instance.Release(npc);
        _npcs.UnionWith(SpawnAround<AiPerson>(xz, distance, int.MaxValue));
    }

    private List<GameObject> SpawnAround<T>(Vector2 xz, float distance, int count) where T : Creature
    {
        var spawned = new List<GameObject>();
        if (GameObjectManager.Instance == null) return spawned;
        var slots = GameObjectManager.Instance.transform.Cast<Transform>()
            .Where(slot => slot.childCount > 0 && slot.GetChild(0).GetComponent<T>() != null).ToList();
        for (int i = 0; i < count && slots.Count > 0; i++)
        {
            var slot = slots[UnityEngine.Random.Range(0, slots.Count)];
            var spot = xz + UnityEngine.Random.insideUnitCircle.normalized * distance;
            var ground = Ground(Mathf.FloorToInt(spot.x), Mathf.FloorToInt(spot.y));
            var go = ground == null ? null : Spawn(slot.name, ground.Value);
            if (go == null) slots.Remove(slot);
            else spawned.Add(go);
        }
        return spawned;
    }

    /// <summary>
    /// The top of the highest solid block of the column, or null where its chunk is not loaded.
    /// </summary>
    private static Vector3? Ground(int x, int z)
    {
        var world = FindObjectOfType<UnityWorld>();
        for (int y = Config.ChunkY - 1; y >= 0; y--)
        {
            if ((world.State[x, y, z] & BlockState.Solid) != 0) return new Vector3(x + 0.5f, y + 1, z + 0.5f);
        }
        return null;
    }

    /// <summary>
    /// Puts a kept animal in the world, adding one to its pool when the pool is out of them.
    /// </summary>
    private void Spawn(KeptAnimal kept)
    {
        if (GameObjectManager.Instance == null) return;
        var slot = GameObjectManager.Instance.transform.Find(kept.Name);
        if (slot != null && slot.childCount == 0) slot.GetComponent<GameObjectItem>().LoadGo();
        var go = Spawn(kept.Name, kept.Position);
        if (go != null) _keptObjects[kept] = go;
    }

    private GameObject Spawn(string name, Vector3 position)
    {
        var go = GameObjectManager.Instance.Obtain(name);
        if (go == null) return null;
        foreach (var pair in _keptObjects.Where(p => p.Value == go).ToList()) _keptObjects.Remove(pair.Key);
        go.transform.parent = null;
        var creature = go.GetComponent<Creature>();
        creature.Info = new Actor.ActorInfo {Position = position, Rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)};
        creature.Init();
        creature.UpdatePosition();
        return go;
    }
}
