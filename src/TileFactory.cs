/*
 * Builds one mesh per distinct TileDescription and caches it. BuildTileMesh returns a cached mesh
 * if present. Otherwise GetTileCombine fills each of the six sectors with pieces chosen from the
 * adjacent pair of height deltas. AddCombine places each piece by rotation and vertical offset,
 * and the pieces are merged into one stored mesh. OnEnable registers the factory in Services so
 * TileLoader can reach it.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TileFactory : MonoBehaviour
{
    public Material material;
    public Mesh flat, flatCutLeft, flatCutRight;
    public List<Mesh> edges;
    public List<Mesh> edgesFlipped;
    public List<Mesh> edgeTops;
    public List<Mesh> edgeBottoms;
    public List<Mesh> cornerOuters;
    public List<Mesh> cornerInners;
    
    public int MeshCount;
    
    /// <summary>
    /// Keyed by TileDescription's equality and hash. Every tile with the same deltas shares one
    /// mesh, including its pieces chosen via GetRandom.
    /// </summary>
    private Dictionary<TileDescription, Mesh> library = new Dictionary<TileDescription, Mesh>();
    
    private void OnEnable()
    {
        Services.TileFactory = this;
    }
    
    private Mesh BuildSlice(int center, int leftDelta, int rightDelta)
    {
        return null;
    }

    public Mesh BuildTileMesh(TileDescription request)
    {
        if (library.ContainsKey(request))
        {
            return library[request];
        }

        var combines = new List<CombineInstance>();
        GetTileCombine(request, combines, Vector3.zero);

        var result = new Mesh();
        result.CombineMeshes(combines.ToArray());
        library.Add(request, result);
        // Exposes the cache size in the Inspector.
        MeshCount = library.Count;
        result.name = $"{request.GetHashCode()}";
        return result;
    }

    public void GetTileCombine(TileDescription request, List<CombineInstance> combineInstances, Vector3 localPosition)
    {
        for (int i = 0; i < 6; i++)
        {
            // Sector i is turned i × 60 degrees, so the six sectors close the hexagon.
            var rot = Quaternion.Euler(-90f, i * 60f, 0f);
            var heightLeft = request.HeightDeltas[i];
            // Sector i lies between neighbours i and i+1, wrapping from 5 back to 0.
            var heightRight = request.HeightDeltas[(i + 1) % 6];

            // A missing neighbour on either side leaves the sector empty.
            if (heightLeft == int.MinValue || heightRight == int.MinValue)
                continue;

            if (heightLeft < 0 && heightRight < 0)
            {
                // hills
                var outerEdgeMesh = cornerOuters.GetRandom();
                AddCombine(combineInstances, outerEdgeMesh, rot, 0f, localPosition);


                var currentVerticalOffset = -TileLoader.HeightStep;
                // Example with deltas -3 and -2: the outer corner is placed at 0. The loop runs
                // while j > -2, so only for j = -1, placing one flipped edge at -0.3. The top then
                // lands at -0.6.
                for (int j = -1; j > Mathf.Max(heightLeft, heightRight); j--)
                {
                    outerEdgeMesh = edgesFlipped.GetRandom();
                    AddCombine(combineInstances, outerEdgeMesh, rot, currentVerticalOffset, localPosition);
                    currentVerticalOffset -= TileLoader.HeightStep;
                }

                outerEdgeMesh = edgeTops.GetRandom();
                AddCombine(combineInstances, outerEdgeMesh, rot, currentVerticalOffset, localPosition);
            }
            else if (heightLeft > 0 && heightRight > 0)
            {
                // valleys
                var valleyEdgeMesh = edgeBottoms.GetRandom();
                AddCombine(combineInstances, valleyEdgeMesh, rot, 0f, localPosition);

                var currentVerticalOffset = TileLoader.HeightStep;
                // Deltas 3 and 2 give a bottom, one edge at 0.3, and the inner corner at 0.6.
                for (int j = 1; j < Mathf.Min(heightLeft, heightRight); j++)
                {
                    valleyEdgeMesh = edges.GetRandom();
                    AddCombine(combineInstances, valleyEdgeMesh, rot, currentVerticalOffset, localPosition);
                    currentVerticalOffset += TileLoader.HeightStep;
                }


                valleyEdgeMesh = cornerInners.GetRandom();
                AddCombine(combineInstances, valleyEdgeMesh, rot, currentVerticalOffset, localPosition);
            }
            else if (heightLeft >= 0 && heightRight < 0)
                AddCombine(combineInstances, flatCutLeft, rot, 0f, localPosition);
            else if (heightRight >= 0 && heightLeft < 0)
                AddCombine(combineInstances, flatCutRight, rot, 0f, localPosition);
            else
            {
                // Reached when both deltas are at least 0 and one of them is exactly 0, for
                // example 0 and 2.
                AddCombine(combineInstances, flat, rot, 0f, localPosition);
            }
        }
    }
    
    private void AddCombine(List<CombineInstance> combines, Mesh mesh, Quaternion rotation, float height, Vector3 localPosition)
    {
        var combine = new CombineInstance
        {
            mesh = mesh,
        };

        // Offsets the piece vertically, then by the tile's local position, with unit scale.
        combine.transform = Matrix4x4.TRS(new Vector3(0f, height, 0f) + localPosition, rotation, Vector3.one);

        combines.Add(combine);
    }
}
