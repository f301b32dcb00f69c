/*
 * Stacks short text or item lines under a parent transform, keeps them in a list so they can be
 * counted or removed together, and can destroy each one after a delay. Each WriteLine instantiates
 * a prefab under TextLocation, records it in activeLines, may play a sound, and starts a ClearLine
 * coroutine when the duration is non-zero. Clear stops every pending coroutine before destroying
 * the recorded lines, so no timer later touches a destroyed line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatyText : MonoBehaviour
{
    // =====================================
    // Prefabs
    // =========================

    public GameObject FloatyCanvasPrefab;
    public Transform TextLocation;
    public Text FloatyLinePrefab;
    public FloatyItemsLine ItemsLinePrefab;
    public AudioClipGroup NewLineSound;

    // =====================================
    // Fields
    // =========================

    private List<GameObject> activeLines = new List<GameObject>();

    // =====================================
    // Getters and Setters
    // =========================

    public int LineCount()
    {
        // Counts only lines still alive, because timed lines leave the list when their ClearLine
        // coroutine runs.
        return activeLines.Count;
    }

    // =====================================
    // Public methods
    // =========================

    public void WriteLine(List<QuestItems> items, float duration = 0f)
    {
        var itemsLineInstance = Instantiate(ItemsLinePrefab, TextLocation);

        itemsLineInstance.Populate(items);
        activeLines.Add(itemsLineInstance.gameObject);
        NewLineSound.Play(transform);

        // A duration of zero, the default, keeps the line until Clear. Any value whose magnitude
        // exceeds float.Epsilon schedules removal, a negative one included.
        if (System.Math.Abs(duration) > float.Epsilon)
        {
            StartCoroutine(ClearLine(itemsLineInstance.gameObject, duration));
        }
    }

    public void WriteLine(string line, float duration = 0f, bool silent = false)
    {
        var lineInstance = Instantiate(FloatyLinePrefab, TextLocation);

        lineInstance.text = line;
        activeLines.Add(lineInstance.gameObject);

        // Moves the new line to the sibling position that matches its list index, so with three
        // active lines it becomes child 2.
        lineInstance.transform.SetSiblingIndex(activeLines.Count - 1);

        if (!silent)
        {
            NewLineSound?.Play(transform);
        }

        if (System.Math.Abs(duration) > float.Epsilon)
        {
            StartCoroutine(ClearLine(lineInstance.gameObject, duration));
        }
    }

    public void Clear()
    {
        // Stops pending ClearLine coroutines first, so none of them removes a line after the list
        // has been emptied.
        StopAllCoroutines();

        // Destroy destroys a decent amount of memory on android.
        // However, this is called on quest state which are fairly
        // sparse. It should be fine.
        for (var i = activeLines.Count - 1; i >= 0; i--)
        {
            Destroy(activeLines[i].gameObject);
        }

        activeLines.Clear();
    }
    

    // =====================================
    // Private Methods
    // =========================    

    private IEnumerator ClearLine(GameObject line, float delay)
    {
        yield return new WaitForSeconds(delay);

        activeLines.Remove(line);
        Destroy(line.gameObject);
    }
}
