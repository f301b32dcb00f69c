/*
 * Prints the pointer position to the console on every drag event over this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragCanvas : MonoBehaviour, IDragHandler {

    void Start () {

    }

    void Update () {

    }

    public void OnDrag(PointerEventData eventData) {
        print(string.Format("drag {0}", eventData.position));
    }
}
