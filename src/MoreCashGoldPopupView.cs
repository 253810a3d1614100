/*
 * Popup that offers a row of currency payment buttons. UpdateInfo sets the title, replaces every
 * earlier button with one new button per option, lays out the grid and stacks the panel above the
 * open popups. The button handlers pass straight through to the popup state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.Purchasing;

public sealed class MoreCashGoldPopupView : SingletonMonobehaviour<MoreCashGoldPopupView>
{
    public MoreCashGoldPopupState State;

    public UILabel TitleLabel;

    public UIGridPivot Grid;

    public UIEnvelopContent Background;

    public GameObject PaymentButtonPrefab;

    private List<GameObject> instances = new List<GameObject>();

    private BuyMoreCurrencyButton.BuyMoreCurrency[] paymentButtons;

    private UIPanel _uiPanel;

    protected override void Awake()
    {
        base.Awake();
        _uiPanel = base.gameObject.GetComponent<UIPanel>();
    }

    public void UpdateInfo(string title, string spriteName, string IAP, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
    {
        TitleLabel.text = title;
        paymentButtons = paymentOptions;
        // The loop goes backwards, so RemoveAt never shifts an entry that has not been visited
        // yet.
        for (int i = instances.Count - 1; i > -1; i--)
        {
            // Destroy only takes effect at the end of the frame. Detaching first keeps the old
            // buttons out of the grid's Reposition below.
            instances[i].transform.parent = null;
            UnityEngine.Object.Destroy(instances[i]);
            instances.RemoveAt(i);
        }
        for (int j = 0; j < paymentButtons.Length; j++)
        {
            GameObject gameObject = NGUITools.AddChild(Grid.gameObject, PaymentButtonPrefab);
            gameObject.GetComponent<BuyMoreCurrencyButton>().Data = paymentButtons[j];
            instances.Add(gameObject);
        }
        Grid.enabled = true;
        Grid.Reposition();
        StartCoroutine(WaitOneFrame());
        // The base depth is 100, plus 100 for each open popup. For example, with PopupCount 2 the
        // depth becomes 300.
        _uiPanel.depth = PopupBaseView.CalculateNextPopupDepth(100);
    }

    /// <summary>
    /// Yields twice, so Background.Execute runs two frames after UpdateInfo, once the new buttons
    /// have settled.
    /// </summary>
    private IEnumerator WaitOneFrame()
    {
        yield return null;
        yield return null;
        Background.Execute();
    }

    public void OnBuyClicked()
    {
        State.BuyIAP();
    }

    public void OnGoToBankClicked()
    {
        State.OpenBank();
    }

    public void OnCloseClicked()
    {
        State.ClosePopup(false, false);
    }
}
