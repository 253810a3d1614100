/*
 * Button that shows a currency bundle and its price, and hands the bundle to its callback on
 * click. Assigning Data redraws the labels, and OnButtonClicked then passes that same object back.
 */
using System;
using LanvoRix;
using UnityEngine;

public class BuyMoreCurrencyButton : MonoBehaviour 
{
    public UILabel Amount1Label;
    public UIToggleImages Icon1Toggle;
    public UILabel Amount2Label;
    public UISprite Icon2;
    public UILabel Plus;

    BuyMoreCurrency data;

    public BuyMoreCurrency Data
    {
        get
        {
            return data;
        }
        set
        {
            // Redraws only when a different object is assigned. The value must be non-null, since
            // its Currency is read at once.
            if (value != data)
            {
                data = value;

                bool toggleIcon2 = data.Currency.Contains("Gold");
                bool toggleIcon1 = data.Currency.Contains("Cash");

                // The first row prefers cash and falls back to gold, with Price appended. The
                // second row and the "+" appear only when both currencies are present, so cash 100
                // and gold 5 show 100 plus 5 gold.
                Amount1Label.text = Formatter.Instance.GameCurrency(data.Currency.GetValue(toggleIcon1 ? "Cash" : "Gold")) + data.Price;

                Icon1Toggle.Toggle(!toggleIcon1);
                if(toggleIcon2)
                    Amount2Label.text = Formatter.Instance.GameCurrency(data.Currency.GetValue("Gold"));

                Amount2Label.cachedGameObject.SetActive(toggleIcon2 && toggleIcon1);
                Icon2.cachedGameObject.SetActive(toggleIcon2 && toggleIcon1);
                Plus.text = toggleIcon2 && toggleIcon1 ? "+" : String.Empty;
            }
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void OnButtonClicked()
    {
        if (Data != null && Data.Callback != null)
        {
            Data.Callback(Data);
        }
    }

    public class BuyMoreCurrency
    {
        public BuyMoreCurrency(Currencies curr, Action<BuyMoreCurrency> callback, string price = "")
        {
            Currency = curr;
            Price = price;
            Callback = callback;
        }

        public Currencies Currency { get; private set; }
        public string Price { get; private set; }
        public Action<BuyMoreCurrency> Callback { get; private set; }
    }
}
