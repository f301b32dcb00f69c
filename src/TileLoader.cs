/*
 * Displays one Tile. SetTile links the tile and this object, places it at Height × HeightStep and
 * assigns the shared mesh from TileFactory. Neighbour object references come from the neighbouring
 * tiles' Visuals. Height edits through AddHeight, Level, or moving the tile in the editor update
 * the tile and transform, then call Redraw. Redraw rebuilds only when the description changed,
 * then spreads to neighbours, and stops wherever nothing changed.
 */
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class TileLoader : MonoBehaviour
{
    public ChunkLoader Chunk;
    public int Height;

    public List<MeshFilter> MeshFilters;
    public Tile Tile;

    public GameObject topLeft;
    public GameObject left;
    public GameObject bottomleft;
    public GameObject bottomright;
    public GameObject right;
    public GameObject topright;

    private GameObject[] neighbours;

    private TileDescription lastDraw;
    
    /// <summary>
    /// World units per height step; height 4 sits at y = 1.2.
    /// </summary>
    public const float HeightStep = 0.3f;

    public void Start()
    {
        // Picks up neighbours whose Visuals were set after this tile's SetTile ran.
        SetNeighbourReferences();
    }

    private void SetNeighbourReferences()
    {
        topLeft = Tile.TopLeft?.Visuals;
        left = Tile.Left?.Visuals;
        right = Tile.Right?.Visuals;
        bottomleft = Tile.BottomLeft?.Visuals;
        bottomright = Tile.BottomRight?.Visuals;
        topright = Tile.TopRight?.Visuals;
        // This order only drives the redraw loops below, so it need not match Tile.AllNeighgbours.
        neighbours = new[] {topLeft, left, bottomleft, bottomright, right, topright};
    }

    public static float GetWorldSpaceHeight(int height)
    {
        return height * HeightStep;
    }

    public void UpdateTransform(int height)
    {
        var pos = transform.position;
        pos.y = GetWorldSpaceHeight(height);
        transform.position = pos;
    }

    public void SetTile(Tile tile)
    {
        tile.Visuals = gameObject;
        Tile = tile;
        Height = tile.Height;
        SetNeighbourReferences();
        
        UpdateTransform(tile.Height);

        var desc = new TileDescription(tile);
        lastDraw = desc;
        
        GetComponent<MeshFilter>().sharedMesh = Services.TileFactory.BuildTileMesh(desc);
        // Marked static only after its mesh has been assigned.
        gameObject.isStatic = true;
    }

    private void OnDrawGizmosSelected()
    {
        // While selected in the editor, the y position is read back as a height. For example, y =
        // 0.95 gives round(3.17) = 3.
        int newHeight = Mathf.RoundToInt(transform.position.y / HeightStep);

        if (newHeight == Tile.Height)
            return;
        
        Height = newHeight;
        Tile.Height = newHeight;

        UpdateTransform(newHeight);

        Redraw();
    }

    public void Redraw()
    {
        var desc = new TileDescription(Tile);
        // Requires SetTile to have run, since it sets lastDraw and neighbours. The equality check
        // ends the cascade: a neighbour redrawn by this tile redraws it back, finds no change and
        // returns.
        if (lastDraw.Equals(desc))
            return;

        lastDraw = desc;
        
        GetComponent<MeshFilter>().sharedMesh = Services.TileFactory.BuildTileMesh(desc);

        for (int i = 0; i < neighbours.Length; i++)
        {
            var n = neighbours[i];
            if (n == null)
                continue;
            var tileLoader = n.GetComponent<TileLoader>();

            if (tileLoader == null)
                continue;
            
            tileLoader.Redraw();
        }
    }

    public void AddHeight(int val)
    {
        // The value is relative to the tile's stored height; for example, 2 + (-1) = 1.
        Height = this.Tile.Height + val;
        this.Tile.Height = Height;
        
        UpdateTransform(Height);
        
        for (int i = 0; i < neighbours.Length; i++)
        {
            var n = neighbours[i];
            if (n == null)
                continue;
            var tileLoader = n.GetComponent<TileLoader>();

            if (tileLoader == null)
                continue;
            
            tileLoader.Redraw();
        }
        
        // Neighbours redraw first and may already redraw this tile through the cascade; the later
        // call then returns early.
        Redraw();
    }

    /// <summary>
    /// Copies this height to the six neighbours, then recurses from each one with size - 1. Size 1
    /// levels one ring; size 2 also levels the neighbours' neighbours. Tiles can be visited more
    /// than once.
    /// </summary>
    public void Level(int size)
    {
        foreach (var n in neighbours)
        {
            var tileLoader = n?.GetComponent<TileLoader>();

            if (tileLoader)
            {
                tileLoader.Height = Height;
                tileLoader.Tile.Height = Height;
                tileLoader.UpdateTransform(Height);
                tileLoader.Redraw();
                
                if (size > 1)
                    tileLoader.Level(size - 1);
            }
        }
    }
}
