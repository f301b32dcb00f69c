using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in the editor as well as at play time.
/// </summary>
[ExecuteInEditMode]
public class SkillsGridLayoutResizer : MonoBehaviour
{
    public int RowCount; //number of rows to be displayed
    public RectTransform Groups;
    public RectTransform SkillsInfoArea;
    RectTransform gridTransform; // grid root
    GridLayoutGroup layout;

    private void OnEnable()
    {
    }
}
