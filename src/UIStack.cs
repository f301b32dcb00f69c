/*
 * Publishes itself as `Services.UIStack` and shows or hides the UI by toggling its own
 * `GameObject`, as `IntroVideo` does around the intro.
 */
using UnityEngine;

public class UIStack : MonoBehaviour
{
    public GameObject CraftingPanel;

    private void Awake()
    {
        Services.UIStack = this;
    }

    public void ShowUI()
    {
        gameObject.SetActive(true);
    }

    public void HideUI()
    {
        gameObject.SetActive(false);
    }
}
