/*
 * Rebuilds the exchange office grid with one button per deal each time DisplayDeals runs. It first
 * destroys the buttons from the previous call, then repositions the grid one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CIG.Extensions;

public class CurrencyExchangeOfficePopupView : PopupBaseView
{
	public UIGrid Grid;
	
	public GameObject ExchangeCurrencyButtonPrefab;
	
	private List<GameObject> instantiatedObjects = new List<GameObject>();

	public void DisplayDeals(CIGCurrencyExchangeOffice.ExchangeDeal[] deals)
	{
		foreach(GameObject go in instantiatedObjects)
		{
			GameObject.Destroy(go);
		}
		
		instantiatedObjects.Clear();
		
		for(int n = 0; n < deals.Length; n++){
			GameObject go = NGUITools.AddChild(Grid.gameObject, ExchangeCurrencyButtonPrefab);

			instantiatedObjects.Add(go);

			go.name = n + go.name;
			ExchangeButton button = go.GetComponent<ExchangeButton>();
			
			// Each button learns whether the deal before it is active; the first deal has no
			// predecessor and gets true.
			button.SetExchangeDeal(deals[n], (PopupBaseState)State, n > 0 ? deals[n-1].Active : true);
			
			button.Panel.depth = 101;
		}

		StartCoroutine(WaitOneFrame()); // Wait one frame for the size of the widgets to update
    }
	
	private IEnumerator WaitOneFrame()
	{
		yield return null;
		Grid.enabled = true;
		Grid.Reposition();
	}
}
