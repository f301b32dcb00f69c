/*
 * Shows one bank stash at a time in a 5×5 grid of slots, with tab images to switch stashes. OpenUI
 * shows the panel, loads tab 0 and hides tabs past the profile's bank count. OpenTab loads a stash
 * through Open, which keeps that container so Save can write the slots back into it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class BankPresenter : MonoBehaviour {

    public const int Width = 5;
    public const int Height = 5;

    [Header("References")]
    public GameObject MainPanel;
    public List<ItemSlot> Slots;
    public List<Image> Tabs;

    public Sprite InactiveTab;
    public Sprite SelectedTab;
    [Header("Game Event")]
    public GameEvent OpenInventoryTab;

    private ItemContainer bank;
    private int currentTab = -1;

    public bool IsOpen { get { return MainPanel.activeInHierarchy; } }

    private void OnEnable() {
        // Keeps the panel hidden until a container has been opened.
        if(bank == null) {
            MainPanel.SetActive(false);
        }
    }

    public void OpenUI() {
        MainPanel.SetActive(true);
        OpenTab(0);
        for (int i = 0; i < Tabs.Count; i++) {
            Tabs[i].gameObject.SetActive(i < Services.Profile.Bank.Count);
        }
        OpenInventoryTab.Raise(this);
    }

    public void OpenTab(int index) {
        // Prevent spam
        if(currentTab == index) {
            return;
        }
        currentTab = index;
        Open(Services.Profile.GetStash(index));
        for (int i = 0; i < Tabs.Count; i++) {
            Tabs[i].sprite = index == i ? SelectedTab : InactiveTab;
        }
    }

    public void CloseUI() {
        MainPanel.SetActive(false);
        currentTab = -1;
    }

    /// <summary>
    /// Open container in bank to see contents
    /// </summary>
    public void Open(ItemContainer container) {
        bank = container;
        Item[,] results = bank.GetContents();
        for (int x = 0; x < Width; x++) {
            for (int y = 0; y < Height; y++) {
                // Slot x*Width+y takes grid cell [y, x], matching SetContents: cell (2,3) lands in
                // slot 3*5+2 = 17 both ways.
                Slots[x * Width + y].SilentFill(results[y, x]);
            }
        }
    }

    public void Save() {
        bank.SetContents(Slots);
    }
}
