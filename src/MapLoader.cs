/*
 * Keeps the chunks of the active Map instantiated as ChunkLoader objects. It either loads every
 * chunk at once or only the chunks near loadingTarget. Load picks the map. When not loading the
 * whole map, Update checks each chunk's distance every frame and calls LoadChunk or UnloadChunk.
 * Those two methods also load or unload the matching detail group under detailChunks. A chunk
 * counts as loaded when its Loader field is non-null, and the loaders list is what Redraw walks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapLoader : MonoBehaviour
{
    /// <summary>
    /// When true, Update does nothing and LoadChunk uses chunkPrefab. When false, chunks come and
    /// go by distance and use emptyChunkPrefab.
    /// </summary>
    public bool LoadWholeMap;

    public Map LoadAtStart;
    
    public ChunkLoader chunkPrefab;
    public ChunkLoader emptyChunkPrefab;

    public Transform detailChunks;
    [HideInInspector] public Map Active;

    public Transform loadingTarget;
    [Range(25f, 100f)] public float LoadDistance;
    /// <summary>
    /// The squared distance lets IsInRange compare against sqrMagnitude without a square root.
    /// Update recomputes it every frame, so Inspector changes apply at once.
    /// </summary>
    private float sqrLoadDistance;

    [Range(0, 5)] public int NewChunkRandomness;
    
    /// <summary>
    /// Holds every loader created by LoadChunk and not yet unloaded, in creation order.
    /// </summary>
    List<ChunkLoader> loaders = new List<ChunkLoader>();
    private void Update()
    {
        if (loadingTarget == null   || LoadWholeMap)
            return;
        
        sqrLoadDistance = LoadDistance * LoadDistance;
        for (int i = 0; i < Active.chunks.Count; i++)
        {
            var chunk = Active.chunks[i];
            var inRange = IsInRange(chunk);
            var loader = GetIfLoaded(chunk);
            var isloaded = loader != null;
            
            if (inRange && !isloaded)
            {
                LoadChunk(chunk);
            }

            if ( !inRange && isloaded)
            {
                UnloadChunk(loader);
            }
        }
    }

    /// <summary>
    /// Chunk.Loader is the only loaded marker: LoadChunk sets it and UnloadChunk clears it.
    /// </summary>
    private ChunkLoader GetIfLoaded(Chunk chunk)
    {
        return chunk.Loader;
    }

    private bool IsInRange(Chunk chunk)
    {
        var chunkCenter = chunk.WorldPos();
        // The test point is shifted 10 units along z. For example, a target at the chunk center
        // minus (0, 0, 10) gives a distance of exactly zero.
        var offset = new Vector3(0f, 0f, 10f);
        return (loadingTarget.position - chunkCenter + offset).sqrMagnitude < sqrLoadDistance;
    }


    void Start()
    {
        Load(LoadAtStart);
    }
    
    /// <summary>
    /// Editor command: loads the whole map regardless of the flag, then gives every tile with a
    /// mesh a matching MeshCollider.
    /// </summary>
    [ContextMenu("Load")]
    public void Load()
    {
        // The flag is restored afterwards so Update's distance-based streaming behaves as before
        // the command.
        var defaultBehavior = LoadWholeMap;
        LoadWholeMap = true;
        Load(LoadAtStart);
        LoadWholeMap = defaultBehavior;

        var tiles = GetComponentsInChildren<TileLoader>();

        foreach (var tileLoader in tiles)
        {
            var mesh = tileLoader.GetComponent<MeshFilter>()?.sharedMesh;

            if (mesh && !tileLoader.GetComponent<MeshCollider>())
            {
                // Colliders are added only to tiles that already have a mesh and none yet, so they
                // match what is drawn.
                tileLoader.gameObject.AddComponent<MeshCollider>();
                var meshCollider = tileLoader.GetComponent<MeshCollider>();
                meshCollider.sharedMesh = mesh;
            }
        }
    }

    void Load(Map map)
    {
        if (map == null)
            return;

        Active = map;

        // A map with chunks and LoadWholeMap off loads nothing here; Update streams its chunks in
        // later.
        if (map.chunks.Count > 0 && LoadWholeMap)
        {
            foreach (var c in Active.chunks)
            {
                // A chunk that is already loaded keeps its loader, so a second Load adds no copies.
                if (GetIfLoaded(c) == null)
                    LoadChunk(c);
            }
        }
        else if (map.chunks.Count == 0)
        {
            // An empty map gets a first chunk at (0, 0). Data is initialised only after the chunk
            // exists, then every loader redraws.
            LoadChunk(0, 0);
            map.InitData();
            Redraw();
        }
    }


    void Redraw()
    {
        for (int i = 0; i < loaders.Count; i++)
        {
            loaders[i].Redraw();
        }
    }
    
    private void LoadChunk(int x, int y)
    {
        // GetChunk may return null; the missing chunk is then created with NewChunkRandomness
        // before loading.
        var chunk = Active.GetChunk(x, y);

        if (chunk == null)
        {
            chunk = Active.CreateChunk(x, y, NewChunkRandomness);
        }

        LoadChunk(chunk);
    }
    
    private void LoadChunk(Chunk chunk)
    {
        var prefab = LoadWholeMap ? chunkPrefab : emptyChunkPrefab;
        var detailChunk = GetDetailChunk(chunk.Sector.x, chunk.Sector.y);

        detailChunk.Load();
        
        var chunkLoader = Instantiate(prefab, transform);
        // DontSaveInEditor keeps these runtime instances out of the saved scene, so loading from
        // the editor does not persist them.
        chunkLoader.gameObject.hideFlags = HideFlags.DontSaveInEditor;
        chunkLoader.MapLoader = this;
        
        chunkLoader.Load(chunk);
        
        // The loader is recorded on the chunk and in the list only after it has loaded the chunk.
        chunk.Loader = chunkLoader;
        loaders.Add(chunkLoader);
    }

    private void UnloadChunk(ChunkLoader loader)
    {
        // Clearing the marker first lets a later Update load this chunk again once it is back in
        // range.
        loader.Chunk.Loader = null;
        loaders.Remove(loader);

        var detailChunk = GetDetailChunk(loader.Sector.x, loader.Sector.y);
        
        detailChunk.Unload();
        Destroy(loader.gameObject);
    }

    /// <summary>
    /// Each call redraws every loader, not just the new chunk, so neighbouring chunks can update
    /// their borders.
    /// </summary>
    public void CreateChunk(Vector2Int pos)
    {
        LoadChunk(pos.x, pos.y);
        Active.InitData();
        Redraw();
    }

    public DetailChunkLoader GetDetailChunk(Vector3 position)
    {
        // The z axis is divided by a negative height, so grid rows increase toward negative z.
        // Example: position (20, 0, -16) gives x = floor(20 / 17.32) = 1 and z = floor(-16 / -15)
        // = 1, giving group "1 1".
        var chunkWidth = 17.320507f;
        var chunkHeight = 15f;
        
        var x = Mathf.FloorToInt(position.x / chunkWidth);
        var z = Mathf.FloorToInt(position.z / -chunkHeight);

        return GetDetailChunk(x, z);
    }

    private DetailChunkLoader GetDetailChunk(int x, int z)
    {
        // Detail groups are children named "x z". A missing group is created on demand with a
        // DetailChunkLoader.
        var obj = detailChunks.Find($"{x} {z}");

        if (!obj)
        {
            obj = new GameObject($"{x} {z}").transform;
            obj.gameObject.AddComponent<DetailChunkLoader>();
            obj.parent = detailChunks;
        }
        
        return obj.GetComponent<DetailChunkLoader>();
    }

    public GameObject GetMapDetail(string id)
    {
        // Expects three space-separated parts; the first two name the group. Example: "2 -1 7"
        // looks up child "2 -1". It returns null for any other part count or a missing group.
        var split = id.Split(' ');
        if (split.Length != 3)
            return null;

        var obj = detailChunks.Find($"{split[0]} {split[1]}");
        if (!obj)
            return null;

        var loader = obj.GetComponent<DetailChunkLoader>();
        return loader.GetById(id);
    }
}
