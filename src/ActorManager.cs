using System.Collections.Generic;
using UnityEngine;
using Voxel;
using Voxel.Math;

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
}
