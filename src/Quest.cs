/*
 * Data asset for one quest: the dialogue shown before, during and after it, the items it requires,
 * whether they are taken, and the rewards.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Quest")]
public class Quest : ScriptableObject
{
    // Quest Texts
    public string PreInteractionLine;

    public List<string> IntroLines;
    public string QuestInProgressLine;
    public List<string> OutroLines;

    public bool TakeTaskItems;
    public List<QuestItems> Tasks;
    public List<QuestItems> Rewards;

    #region Cool API
    /// <summary>
    /// True when every task is met; an empty task list counts as done.
    /// </summary>
    public bool TasksDone()
    {
        foreach (var task in Tasks)
        {
            if (!task.Done())
            {
                return false;
            }
        }

        return true;
    }
    #endregion
}
