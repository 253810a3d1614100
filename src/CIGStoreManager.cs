/*
 * Creates the in-app purchase store once the web service singleton is present, starts loading its
 * products and hands the store to the purchase handler set in the Inspector.
 */
using UnityEngine;
using IXBERO.Core;
using CIG;
using System.Collections.Generic;

public sealed class CIGStoreManager : SingletonMonobehaviour<CIGStoreManager>
{
	[SerializeField]
	private PurchaseHandler _purchaseHandler;

	public IAPStore<TROTOStoreProduct> Store
	{
		get;
		private set;
	}
	public IAPShopProductConsumer IAPShopProductConsumer
	{
		get;
		private set;
	}

	public PurchaseHandler PurchaseHandler
	{
		get
		{
			return _purchaseHandler;
		}
	}

	private void Start()
	{
		// Without the web service, Store and IAPShopProductConsumer stay null and the purchase
		// handler is never initialised.
		if (CIGWebService.IsAvailable)
		{
			// Each product is built from the property dictionary the store supplies.
			Store = new IAPStore<TROTOStoreProduct>(CIGWebService.Instance, (Dictionary<string, object> properties) => new TROTOStoreProduct(properties));
            StartCoroutine(Store.LoadProducts(false));
            IAPShopProductConsumer = new IAPShopProductConsumer();
			_purchaseHandler.Init(Store);
		}
		else
		{
			Debug.LogError("CIGWebService is null, cannot init IAPStore!");
		}
	}
}
