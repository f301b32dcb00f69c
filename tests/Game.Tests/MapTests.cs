/*
 * Checks the chunked hex map of a fresh scene: chunk and detail lookup, coordinates floored into
 * negative chunks, neighbour links across chunk borders, tile meshes shared by equal neighbour
 * heights and changed by height edits, and chunks streamed around a loading target. Chunks other
 * than (0, 0) exist only after CreateChunk, so lookups into the rest give null.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    private static Mesh MeshOf(Tile tile)
    {
        // The mesh drawn for a tile, compared by reference to tell shared meshes apart.
        return tile.Visuals.GetComponent<MeshFilter>().sharedMesh;
    }

    [Fact]
    public void AnEmptyMapStartsWithChunkZeroAndDetailsAreFoundByPositionAndId()
    {
        var scene = Play.Start();

        Assert.Single(scene.MapAsset.chunks);
        var chunk = scene.MapAsset.GetChunk(0, 0);
        Assert.Same(chunk.Loader.gameObject, Host.Find("Chunk: (0, 0)"));
        Assert.NotEmpty(chunk.Loader.GetComponent<MeshFilter>().sharedMesh.vertices);
        // Detail chunks are named "x y" and details "x y index"; an id without the index finds
        // nothing.
        Assert.Equal("-1 -1", scene.Map.GetDetailChunk(scene.Tree.transform.position).name);
        Assert.Equal("0 0", scene.Map.GetDetailChunk(scene.PlainStation.transform.position).name);
        Assert.Same(scene.Tree.gameObject, scene.Map.GetMapDetail("-1 -1 0"));
        Assert.Same(scene.QuestGiver.gameObject, scene.Map.GetMapDetail("0 -1 0"));
        Assert.Null(scene.Map.GetMapDetail("0 -1"));
        Play.NoErrors();
    }

    [Fact]
    public void TileLookupFloorsNegativeCoordinatesIntoTheirChunk()
    {
        var scene = Play.Start();
        scene.Map.CreateChunk(new Vector2Int(-1, 0));
        scene.Map.CreateChunk(new Vector2Int(-1, -1));
        scene.Map.CreateChunk(new Vector2Int(0, -1));
        var map = scene.MapAsset;

        // Chunks are 10 tiles wide: -1 floors to chunk -1 at local 9 and -10 to local 0, -11 and
        // 10 fall in uncreated chunks, and local indices outside 0 to 9 give null.
        Assert.Same(map.GetChunk(-1, 0).GetTile(9, 0), map[-1, 0]);
        Assert.Same(map.GetChunk(-1, -1).GetTile(0, 0), map[-10, -10]);
        Assert.Same(map.GetChunk(-1, -1).GetTile(9, 9), map[-1, -1]);
        Assert.Same(map.GetChunk(0, 0).GetTile(9, 9), map[9, 9]);
        Assert.Equal(new Vector2Int(-10, -1), map[-10, -1].globalPos);
        Assert.Null(map[-11, 0]);
        Assert.Null(map[10, 0]);
        Assert.Null(map[0, 10]);
        Assert.Null(map.GetChunk(0, 0).GetTile(-1, 0));
        Assert.Null(map.GetChunk(0, 0).GetTile(0, 10));
        Play.NoErrors();
    }

    [Fact]
    public void NeighboursCrossChunkBordersOnEvenAndOddNegativeRows()
    {
        var scene = Play.Start();
        scene.Map.CreateChunk(new Vector2Int(-1, 0));
        scene.Map.CreateChunk(new Vector2Int(-1, -1));
        scene.Map.CreateChunk(new Vector2Int(0, -1));
        var map = scene.MapAsset;

        // Row 0 is even, so its upper and lower neighbours lean left, reaching into chunks (-1, 0)
        // and (-1, -1).
        var even = map[0, 0];
        Assert.Same(map[-1, 0], even.Left);
        Assert.Same(map[-1, -1], even.TopLeft);
        Assert.Same(map[0, -1], even.TopRight);
        Assert.Same(map[-1, 1], even.BottomLeft);

        // Row -1 is odd, so they lean right; AllNeighgbours runs clockwise from TopLeft to Left,
        // and x -11 has no chunk.
        var odd = map[-1, -1];
        Assert.Same(map[-1, -2], odd.TopLeft);
        Assert.Same(map[0, -2], odd.TopRight);
        Assert.Same(map[-1, 0], odd.BottomLeft);
        Assert.Same(map[0, 0], odd.BottomRight);
        Assert.Same(map[0, -1], odd.Right);
        Assert.Equal(new[] { odd.TopLeft, odd.TopRight, odd.Right, odd.BottomRight, odd.BottomLeft, odd.Left }, odd.AllNeighgbours);
        Assert.Null(map[-10, 5].Left);
        Play.NoErrors();
    }

    [Fact]
    public void TileMeshesAreSharedByEqualNeighbourHeightsAndAddHeightAndLevelRedrawNeighbours()
    {
        var scene = Play.Start();
        var map = scene.MapAsset;
        // The editor's Load runs on a map with nothing loaded: the streamed chunk goes first.
        scene.Map.loadingTarget = new GameObject("Far").transform;
        scene.Map.loadingTarget.position = new Vector3(100f, 0f, 0f);
        Engine.Step();
        scene.Map.loadingTarget = null;
        // Set before Load so the mesh pass sees the raised tile.
        map[2, 7].Height = 2;
        scene.Map.Load();
        Engine.Step();
        var tile = map[5, 5];
        var flat = MeshOf(tile);

        // Tiles with equal neighbour heights share one mesh; 0, 5 differs, as its left side lies
        // in no created chunk.
        Assert.Same(flat, MeshOf(map[4, 4]));
        Assert.NotSame(flat, MeshOf(map[0, 5]));
        Assert.NotNull(tile.Visuals.GetComponent<MeshCollider>());

        var loader = tile.Visuals.GetComponent<TileLoader>();
        // One height step lifts the tile by 0.3 and remeshes it and each neighbour; 2, 2 is out of
        // reach and keeps the shared mesh.
        loader.AddHeight(1);
        Assert.Equal(0.3f, tile.Visuals.transform.position.y, 3);
        Assert.NotSame(flat, MeshOf(tile));
        Assert.All(tile.AllNeighgbours, neighbour => Assert.NotSame(flat, MeshOf(neighbour)));
        Assert.Same(flat, MeshOf(map[2, 2]));

        // Level brings the neighbours to the tile's height 1, so the tile is flat among them and
        // shares the mesh again, while 5, 3 now borders raised tiles.
        loader.Level(1);
        Assert.All(tile.AllNeighgbours, neighbour => Assert.Equal(1, neighbour.Height));
        Assert.Same(flat, MeshOf(tile));
        Assert.NotSame(flat, MeshOf(map[5, 3]));

        // The neighbours take 2, the tile's own height, not the argument.
        map[2, 7].Visuals.GetComponent<TileLoader>().Level(1);
        Assert.All(map[2, 7].AllNeighgbours, neighbour => Assert.Equal(2, neighbour.Height));
        Play.NoErrors();
    }

    [Fact]
    public void ChunksUnloadOutOfRangeOfTheTargetAndLoadAgainInRange()
    {
        var scene = Play.Start();
        var chunk = scene.MapAsset.GetChunk(0, 0);
        var far = new GameObject("Far").transform;
        far.position = new Vector3(100f, 0f, 0f);

        scene.Map.loadingTarget = far;
        // A far target unloads chunk (0, 0) and its station; back on the player one step reloads
        // them, and the next step must leave a single active loader.
        Engine.Step();
        Assert.Null(chunk.Loader);
        Assert.Null(Host.Find("CraftingStation"));

        scene.Map.loadingTarget = scene.Player.transform;
        Engine.Step();
        Assert.NotNull(chunk.Loader);
        Assert.NotNull(Host.Find("CraftingStation"));
        Engine.Step();
        Assert.Single(Object.FindObjectsOfType<ChunkLoader>().Where(loader => loader.gameObject.activeInHierarchy));
        Play.NoErrors();
    }
}
