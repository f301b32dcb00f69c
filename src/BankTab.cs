/*
 * Forwards a click to the presenter so it opens the tab at TabIndex.
 */
using UnityEngine;

public class BankTab : MonoBehaviour {
    public int TabIndex;
    public BankPresenter Presenter;

    public void OnTabClicked() {
        Presenter.OpenTab(TabIndex);
    }
}
