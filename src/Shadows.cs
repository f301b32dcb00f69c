/*
 * Adds a child "Shadow" sprite renderer under an object's sprite, with a shadow material, a low
 * sorting order and a fixed rotation. It keeps a reference to that renderer for later sprite
 * changes, visibility toggles or removal. Start creates the shadow at runtime, the Load
 * context-menu item rebuilds it in the editor, and Copy location stores a hand-placed shadow's
 * local position back into offset.
 */
using UnityEngine;

public class Shadows : MonoBehaviour
{
    private SpriteRenderer sr;
    private SpriteRenderer shadowSr;

    public Material shadowMaterial;
    public Vector3 offset = new Vector3(-0.15f, 0.0f, 0.0f);
    public Sprite OverrideSprite;

    private void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        CreateShadow();
    }

    // ================================================
    // Editor methods
    // ==============================

    [ContextMenu("Load")]
    private void Load()
    {
        var possibleShadow = transform.Find("Shadow");

        // Replaces any existing shadow, so repeated Loads do not stack children.
        if (possibleShadow)
        {
            DestroyImmediate(possibleShadow.gameObject);
        }

        sr = GetComponent<SpriteRenderer>();

        CreateShadow();
    }

    [ContextMenu("Copy location")]
    private void CopyLocation()
    {
        var possibleShadow = transform.Find("Shadow");

        if (possibleShadow)
        {
            offset = possibleShadow.localPosition;
        }
    }

    // ================================================
    // Public methods
    // ==============================

    public void CreateShadow()
    {
        // Needs either an override sprite or a SpriteRenderer to copy from.
        if (OverrideSprite == null && sr == null)
        {
            return;
        }

        var child = new GameObject("Shadow");
        child.transform.SetParent(transform);
        shadowSr = child.AddComponent<SpriteRenderer>();

        shadowSr.material = shadowMaterial;
        // A sorting order of -5 draws the shadow behind renderers at the default order of 0.
        shadowSr.sortingOrder = -5;
        // Keeps the shadow out of saved editor scenes, since Start makes a new one at runtime.
        child.gameObject.hideFlags = HideFlags.DontSaveInEditor;

        if (OverrideSprite != null)
        {
            shadowSr.sprite = OverrideSprite;

            // Override sprites lie flat, turned 90 degrees about x, at normal scale.
            child.transform.rotation = Quaternion.Euler(90, 0, 0);
            child.transform.localScale = new Vector3(1, 1, 1);
            child.transform.localPosition = offset;
        }
        else
        {
            shadowSr.sprite = sr.sprite;

            // Copied sprites are also laid flat, then turned -120 degrees about z and mirrored on
            // x.
            child.transform.rotation = Quaternion.Euler(90, 0, -120);
            child.transform.localScale = new Vector3(-1, 1, 1);
            child.transform.localPosition = offset;
        }
    }

    public void DestroyShadow()
    {
        if (shadowSr == null)
        {
            return;
        }

        GameObject.Destroy(shadowSr.gameObject);
    }

    public void ChangeSprite(Sprite newSprite)
    {
        if (shadowSr == null)
        {
            return;
        }

        shadowSr.sprite = newSprite;
    }

    public void Hide()
    {
        if (shadowSr == null)
        {
            return;
        }

        shadowSr?.gameObject.SetActive(false);
    }

    public void Show()
    {
        if (shadowSr == null)
        {
            return;
        }

        shadowSr?.gameObject.SetActive(true);
    }

    /// <summary>
    /// Copies the object's current sprite to the shadow again, and does nothing unless both
    /// renderers exist.
    /// </summary>
    public void UpdateSprite()
    {
        if (shadowSr == null || sr == null)
        {
            return;
        }

        shadowSr.sprite = sr.sprite;
    }
}
