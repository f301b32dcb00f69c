/*
 * Highlights one sprite at a time by swapping its material. Before applying a new highlight,
 * Highlight restores the previously highlighted renderer's saved material. Passing null therefore
 * just clears the current highlight.
 */
using UnityEngine;

public class ObjectHighlighter : MonoBehaviour
{
    public Material ResourceHighlight;
    public Material EnemyHighlight;

    private SpriteRenderer previousHighlight;
    private Material previousMaterial;

    private SpriteRenderer highlightedEnemy;
    private SpriteRenderer highlightedResource;

    public void HighlightResource(Object obj)
    {
        // The object itself must be a SpriteRenderer, for example what Resource.HighlightTarget
        // returns. Anything else clears the highlight.
        highlightedResource = obj as SpriteRenderer;
        Highlight(highlightedResource, ResourceHighlight);
    }

    public void HighlightEnemy(Object obj)
    {
        // For enemies, the renderer is found among the children of the given component. A
        // non-Component gives null, which only clears.
        highlightedEnemy = (obj as Component)?.GetComponentInChildren<SpriteRenderer>();
        Highlight(highlightedEnemy, EnemyHighlight);
    }
    
    public void Highlight(SpriteRenderer targetRenderer, Material highlightMaterial)
    {
        if (previousHighlight != null)
        {
            previousHighlight.material = previousMaterial;
            previousHighlight = null;
            previousMaterial = null;
        }

        if (targetRenderer == null)
            return;
        
        previousHighlight = targetRenderer;
        // The current material is saved so the next Highlight call can put it back.
        previousMaterial = targetRenderer.material;
        targetRenderer.material = highlightMaterial;
    }
}
