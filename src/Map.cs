/*
 * Stores the world's tiles in 10 × 10 chunks, each keeping its sector coordinate and its tiles in
 * row-major order. The Map asset holds the serialized chunk list. On enable it rebuilds a
 * sector-to-chunk dictionary, then links each chunk and tile back to the map with its global tile
 * coordinate. The indexer turns a global tile coordinate into a sector and a local index, and
 * CreateChunk adds a chunk of random heights and registers it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

[System.Serializable]
public class Chunk
{
    public Vector2Int Sector;
    public List<Tile> tiles;
    const int ChunkSize = 10;

    public Chunk() { }

    public Chunk(Map map, Vector2Int pos, int heightDelta)
    {
        Sector = pos;
        Map = map;
        tiles = new List<Tile>();
        for (int i = 0; i < ChunkSize * ChunkSize; i++)
        {
            var t = new Tile ();
            // The int overload of Random.Range excludes its maximum, so heights run from 0 to
            // heightDelta inclusive.
            t.Height = Random.Range(0, heightDelta + 1);
            tiles.Add(t);
        }
        DataInit(map);
    }

    /// <summary>
    /// Unity does not serialize properties, so DataInit sets Map again after loading.
    /// </summary>
    public Map Map { get; set; }
    public ChunkLoader Loader { get; set; }

    public void DataInit(Map parent)
    {
        Map = parent;
        int i = 0;
        for (int y = 0; y < ChunkSize; y++)
        {
            for (int x = 0; x < ChunkSize; x++)
            {
                // The global coordinate is the local one plus Sector × 10: local (3, 4) in sector
                // (2, -1) becomes (23, -6).
                tiles[i].DataInit(Map, new Vector2Int(x, y) + Sector * ChunkSize);
                i += 1;
            }
        }
    }

    public Tile GetTile(int x, int y)
    {
        if (x < 0 || y < 0 || x >= ChunkSize || y >= ChunkSize) return null;
        return tiles[y * ChunkSize + x];
    }

    public Vector3 WorldPos()
    {
        // ChunkSize / 2 is integer division giving 5, so the z term is -15 × Sector.y - 7.5.
        return new Vector3(17.32f * Sector.x + 8.6f, 0, -1.5f * Sector.y * ChunkSize - ChunkSize / 2 * 1.5f);
    }
}

[CreateAssetMenu(menuName = "Game/Map")]
public class Map : ScriptableObject
{
    [SerializeField]
    public List<Chunk> chunks;

    public Dictionary<Vector2, Chunk> lookup;

    const int ChunkSize = 10;

    private void OnEnable()
    {
        if (chunks == null) chunks = new List<Chunk>();
        InitData();
    }

    public void InitData()
    {
        lookup = new Dictionary<Vector2, Chunk>();
        foreach (var chunk in chunks)
        {
            // A duplicate sector is logged and left out of the lookup, while DataInit below still
            // runs on it.
            if (lookup.ContainsKey(chunk.Sector))
            {
                Debug.LogError($"Multiple chunks at positon {chunk.Sector}");
                continue;
            }
            lookup.Add(chunk.Sector, chunk);
        }
        foreach(var chunk in chunks)
        {
            chunk.DataInit(this);
        }
    }

    public Chunk GetChunk(int x, int y)
    {
        lookup.TryGetValue(new Vector2Int(x, y), out Chunk chunk);
        return chunk;
    }

    public Tile this[int x, int y]
    {
        get
        { 
            // Floor division for negative coordinates: x = -1 gives sector -1 and local 9, x = -10
            // gives sector -1 and local 0, and x = -11 gives sector -2 and local 9.
            Vector2Int sector = new Vector2Int(x >= 0 ? x / ChunkSize : (x + 1) / ChunkSize - 1,
                                               y >= 0 ? y / ChunkSize : (y + 1) / ChunkSize - 1);
            if (!lookup.ContainsKey(sector))
                return null;
            return lookup[sector].GetTile(x - sector.x * ChunkSize, y - sector.y * ChunkSize);
        }
    }

    public Chunk CreateChunk(int x, int y, int heightDelta)
    {
        var chunk = new Chunk(this, new Vector2Int(x, y), heightDelta);
        chunks.Add(chunk);
        // Dictionary.Add throws if the sector is already present.
        lookup.Add(chunk.Sector, chunk);
        chunk.DataInit(this);
        return chunk;
    }
}
