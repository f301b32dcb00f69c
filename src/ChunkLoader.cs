/*
 * Places a chunk of hex tiles in the scene, either by giving each tile to a child TileLoader or,
 * when there are no child loaders, by merging every tile's geometry into one static mesh on this
 * object's MeshFilter. Load moves the object to the chunk's sector and picks one of these two
 * paths. CreateTiles builds 100 child loaders in the same row-major order as Chunk.tiles, so
 * loader i shows tile i. CalculatePosition is the layout rule that both paths share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class ChunkLoader : MonoBehaviour
{
    public Chunk Chunk;
    public MapLoader MapLoader;
    public List<TileLoader> TileLoaders;
    public Vector2Int Sector { get { return Chunk.Sector; } }
    public TileLoader prefab;

    const int ChunkSize = 10;

    public void Unload()
    {     
    }

    public void Load(Chunk chunk)
    {
        this.Chunk = chunk;
        if(chunk == null)
        {
            return;
        }
        // The sector offset is ChunkSize tile steps on each axis. One step is √3 in x (2 · hexSide
        // in CalculatePosition) and -1.5 in z, so sector (1, 2) sits at x ≈ 17.32, z = -30.
        transform.position = new Vector3(1.7320508f * chunk.Sector.x * ChunkSize, 0, -1.5f * chunk.Sector.y * ChunkSize);

        name = $"Chunk: {this.Chunk.Sector}";
        // TileLoaders must be non-null. On this path it must also hold at least as many loaders as
        // the chunk has tiles.
        if (TileLoaders.Count > 0)
        {
            var tiles = chunk.tiles;
            for (int i = 0; i < tiles.Count; i++)
            {
                TileLoaders[i].SetTile(tiles[i]);
            }
        }
        else
        {
            GetComponent<MeshFilter>().sharedMesh = CreateChunkMesh();
            gameObject.isStatic = true;
        }
    }

    public Mesh CreateChunkMesh()
    {
        List<CombineInstance> combineInstances = new List<CombineInstance>();

        List<Tile> tiles = Chunk.tiles;
        for(int i = 0; i < tiles.Count; i++)
        {
            var tile = tiles[i];
            // Row-major index: i = 23 gives x = 3, z = 2.
            int x = i % ChunkSize;
            int z = i / ChunkSize;
            Vector3 position = CalculatePosition(x, z, 0);
            // CalculatePosition is called with height 0, and the tile's height is added here in
            // world space instead.
            float height = TileLoader.GetWorldSpaceHeight(tile.Height);
            position.y += height;
            var description = new TileDescription(tile);
            // The factory receives the shared list and the tile's chunk-local position, and
            // everything in the list is merged into one mesh below.
            Services.TileFactory.GetTileCombine(description, combineInstances, position);
        }

        var mesh = new Mesh();
        mesh.CombineMeshes(combineInstances.ToArray());
        mesh.name = $"ChunkMesh_{Chunk.Sector}";
        return mesh;
    }

    [ContextMenu("Create Tiles")]
    public void CreateTiles()
    {
        // Starts a fresh list; existing child objects are not removed here.
        TileLoaders = new List<TileLoader>();
        for (int row = 0; row < ChunkSize; row++)
        {
            for (int i = 0; i < ChunkSize; i++)
            {
                var tile = Instantiate(prefab, transform);
                tile.name = $"Tile: {i}, {row}";
                tile.transform.localPosition = CalculatePosition(i, row,0);
                TileLoaders.Add(tile);
            }
        }
    }

    Vector3 CalculatePosition(int x, int y, int height)
    {
        float hexSide = Mathf.Sqrt(3) / 2; // side length to shorter midline
        // Odd rows shift by half a tile width, which gives the staggered hex layout: (3, 1) maps
        // to x = 3√3 + √3/2 ≈ 6.06, z = -1.5.
        float offsetEven = (y % 2 == 0) ? 0 : hexSide;
        
        return new Vector3(2 * x * hexSide + offsetEven, height * TileLoader.HeightStep, -1.5f * y); 
    }

    public void Redraw()
    {
        for (int i = 0; i < TileLoaders.Count; i++)
        {
            TileLoaders[i].Redraw();
        }
    }
}
