/*
 * Holds a hex tile's height and grid position, where rows alternate their horizontal offset by
 * parity. Neighbour properties index the owning Map and need DataInit to have set that map first.
 * DataInit also caches the six neighbours in a fixed order. TileDescription records the height
 * difference to each of those six neighbours and serves as the cache key for tile meshes.
 * int.MinValue marks a missing neighbour.
 */
using System;
using UnityEngine;

[Serializable]
public class Tile
{
    public int Height;
    public Vector2Int globalPos;

    /// <summary>
    /// Not serialized; DataInit rebuilds it after loading.
    /// </summary>
    [NonSerialized] public Tile[] AllNeighgbours;
    [NonSerialized] public GameObject Visuals;

    [NonSerialized] private Map map;

    public Map Map => map;
    
    public Tile Left => map[globalPos.x - 1, globalPos.y];
    public Tile Right => map[globalPos.x + 1, globalPos.y];
    
    /// <summary>
    /// Row parity decides the offset. Tile (3, 2) has TopLeft (2, 1) and TopRight (3, 1); tile (3,
    /// 3) has TopLeft (3, 2) and TopRight (4, 2).
    /// </summary>
    public Tile TopLeft => map[globalPos.y % 2 == 0 ? globalPos.x - 1 : globalPos.x, globalPos.y - 1];
    public Tile TopRight => map[globalPos.y % 2 == 0 ? globalPos.x : globalPos.x + 1, globalPos.y - 1];

    public Tile BottomLeft => map[globalPos.y % 2 == 0 ? globalPos.x - 1 : globalPos.x, globalPos.y + 1];
    public Tile BottomRight => map[globalPos.y % 2 == 0 ? globalPos.x : globalPos.x + 1, globalPos.y + 1];

    public void DataInit(Map parent, Vector2Int position)
    {
        map = parent;
        globalPos = position;
        // The order runs around the hexagon, so entries i and i+1 are adjacent; TileFactory relies
        // on this pairing.
        AllNeighgbours = new[] {TopLeft, TopRight, Right, BottomRight, BottomLeft, Left};
    }

    public int GetHeightDelta(Tile other)
    {
        // Example: neighbour height 5 minus own height 3 gives 2. A null neighbour makes the
        // subtraction null, which becomes int.MinValue.
        return other?.Height - Height ?? int.MinValue;
    }
}

public struct TileDescription
{
    public readonly int[] HeightDeltas;
    
    public TileDescription(Tile tile)
    {
        // Always six slots; a tile whose neighbour array is shorter leaves the rest at 0.
        HeightDeltas = new int[6];
        
        for (int i = 0; i < tile.AllNeighgbours.Length; i++)
        {
            var currentNeighbour = tile.AllNeighgbours[i];
            HeightDeltas[i] = tile.GetHeightDelta(currentNeighbour);
        }
    }

    public TileDescription(int delta0, int delta1, int delta2, int delta3, int delta4, int delta5)
    {
        HeightDeltas = new[] {delta0, delta1, delta2, delta3, delta4, delta5};
    }

    public override int GetHashCode()
    {
        if (HeightDeltas == null)
        {
            return 0;
        }

        // The first delta is used as is. A later missing delta is replaced by index << 5; for
        // example, a missing neighbour at index 2 contributes 64.
        int hashCode = HeightDeltas[0];

        for (int index = 1; index < 6; ++index)
        {
            hashCode = CombineHashCodes(hashCode,
                HeightDeltas[index] != int.MinValue ? HeightDeltas[index] : index << 5);
        }

        return hashCode;
    }

    private int CombineHashCodes(int h1, int h2)
    {
        // Multiplies h1 by 33 via a shift and add, then XORs in h2.
        return ((h1 << 5) + h1) ^ h2;
    }
    
    private bool Equals(TileDescription other)
    {
        for (int i = 0; i < 6; i++)
        {
            // Compares all six deltas in order; both descriptions need their arrays set.
            if (HeightDeltas[i] != other.HeightDeltas[i])
                return false;
        }

        return true;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((TileDescription) obj);
    }

    public override string ToString()
    {
        return $"Deltas: {HeightDeltas[0]}, {HeightDeltas[1]}, {HeightDeltas[2]}, {HeightDeltas[3]}, {HeightDeltas[4]}, {HeightDeltas[5]},";
    }
}
