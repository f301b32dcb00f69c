using System;

/// <summary>
/// Keeps the index of a quest giver's next quest in the save; it is never due.
/// </summary>
public class QuestStateTask : GameTask
{
    /// <summary>
    /// Null after loading until the quest giver loads its state and attaches itself.
    /// </summary>
    public QuestGiver npc;
    public int QuestIndex;

    public QuestStateTask(QuestGiver npc, int questIndex)
    {
        Id = npc.GetComponent<IdentifiedMapDetail>().DetailId;
        this.npc = npc;
        QuestIndex = questIndex;
    }

    public QuestStateTask(SavedTask saved)
    {
        Id = saved.Id;
        QuestIndex = saved.QuestIndex;
    }

    public override bool IsDue(DateTime now)
    {
        return false;
    }

    public void LoadQuestIndex()
    {
        if (npc != null)
        {
            npc.SetQuestIndex(QuestIndex);
        }
    }

    public override SavedTask Save()
    {
        var saved = base.Save();
        saved.QuestIndex = QuestIndex;
        return saved;
    }
}
