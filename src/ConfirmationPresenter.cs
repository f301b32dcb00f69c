using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfirmationPresenter : MonoBehaviour {

    [Header("References")]
    public Text QuestionText;
    public Text ConfirmText;
    public GameObject Panel;
    /// <summary>
    /// Holds at most one pending action; it is cleared on close and before it runs on confirming,
    /// so it never runs twice and an action may show a new question.
    /// </summary>
    private Action confirmAction;

    private void OnEnable() {
        Services.Confirmation = this;
    }

    public void Close() {
        Panel.SetActive(false);
        confirmAction = null;
    }

    public void Confirm() {
        Panel.SetActive(false);
        var action = confirmAction;
        confirmAction = null;
        action?.Invoke();
    }

    public void Show(string question, string confirmText, Action onConfirmed) {
        // Clearing before += keeps an earlier question's action from running together with this
        // one.
        confirmAction = null;
        Panel.SetActive(true);
        QuestionText.text = question;
        ConfirmText.text = confirmText;
        confirmAction += onConfirmed;
    }
}
