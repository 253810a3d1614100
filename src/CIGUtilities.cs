/*
 * Static helpers that check currencies and format them as localized text, and that pick a singular
 * or plural text key. Other helpers fit a rect into bounds without changing its aspect ratio and
 * order buildings for sorting.
 */
using System;
using UnityEngine;
using LanvoRix;

public static class CIGUtilities
{
	public static bool HasGold(Currencies currency)
	{
		return currency.ContainsApproximate("Gold");
	}

	public static bool HasCash(Currencies currency)
	{
		return currency.ContainsApproximate("Cash");
	}

	/// <summary>
	/// Gets currency key based on count. Appends "$n" for plural or "$1"
	/// for singular.
	/// </summary>
	public static string QuantityKey(float quantity, string baseKey)
	{
		// Examples: 0, 0.5 and 1 count as singular, while 2 and -1 are plural.
		if (IsSingular(quantity)) {
			return baseKey + "$1";
		}

		return baseKey + "$n";
	}

	public static bool IsSingular(float value)
	{
		return Mathf.Approximately(value, 0.0f) ||
			Mathf.Approximately(value, 1.0f) ||
				(value > 0.0f && value < 1.0f);
	}

	public static bool IsSingular(int value)
	{
		return IsSingular((float)value);
	}

	public static bool IsPlural(float value)
	{
		return !IsSingular(value);
	}

	public static bool IsPlural(int value)
	{
		return !IsSingular(value);
	}

	/// <summary>
	/// Rounds first, then joins cash, gold and XP in that order with ", ", each as a formatted
	/// amount plus a localized label. It returns "0" when none is present.
	/// </summary>
	public static string LocalizedString(this Currencies rawCurrencies)
	{
		Currencies currencies = rawCurrencies.Round();
		string result = string.Empty;

		if (currencies.ContainsApproximate("Cash")) {
			result += string.Format("{0}{1} {2}", 
			                        result.Length > 0 ? ", " : string.Empty,
			                        Formatter.Instance.GameCurrency(currencies.GetValue("Cash")),
			                        Localization.Get("cash", true));
		}

		if (currencies.ContainsApproximate("Gold")) {
			result += string.Format("{0}{1} {2}", 
			                        result.Length > 0 ? ", " : string.Empty,
			                        Formatter.Instance.GameCurrency(currencies.GetValue("Gold")),
			                        Localization.Get("gold", true));
		}

		if (currencies.ContainsApproximate("XP")) {
			result += string.Format("{0}{1} {2}", 
			                        result.Length > 0 ? ", " : string.Empty,
			                        Formatter.Instance.GameCurrency(currencies.GetValue("XP")),
			                        Localization.Get("experience", true));
		}

		return result.Length > 0 ? result : "0";
	}

	/// <summary>
	/// Works on a copy and subtracts the full XP amount, so the other currencies are unchanged.
	/// </summary>
	public static Currencies WithoutXPCurrency(this Currencies currencies)
	{
		var result = new Currencies(currencies);

		result -= new Currencies("XP", currencies.GetValue("XP"));
		return result;
	}

	public static Rect ScaleSprite(Rect bounds, Sprite sprite)
	{
		return KeepRectInsideBoundsWhileKeepingAspectRatio(bounds, sprite.rect);
	}

	/// <summary>
	/// Scales by the smaller of the width and height ratios and keeps the origin of bounds. For
	/// example, bounds of 100x50 and a rect of 200x200 give ratios of 0.5 and 0.25, so the result
	/// is 50x50.
	/// </summary>
	public static Rect KeepRectInsideBoundsWhileKeepingAspectRatio(Rect bounds, Rect r)
	{
		// get the ratio of the regular size / the big size
		float spriteWidth = r.width;
		float spriteHeight = r.height;

		float scalingVal = 0.0f;
		float scaleWidth = 0.0f;
		float scaleHeight = 0.0f;
		scaleWidth = bounds.width / spriteWidth;
		scaleHeight = bounds.height / spriteHeight;

		// scale to whichever is smaller, width or height
		if (scaleHeight < scaleWidth) {
			scalingVal = scaleHeight;
		} else {
			scalingVal = scaleWidth;
		}

		// dest size = sprite size * the ratio
		float destWidth = spriteWidth * scalingVal;
		float destHeight = spriteHeight * scalingVal;

		// return the result
		return new Rect(bounds.x, bounds.y, destWidth, destHeight);
	}

	/// <summary>
	/// Sorts by unlock level ascending, then by floored gold price descending so that costlier
	/// buildings come first, then by name.
	/// </summary>
	public static int SortByUnlockASC(CIGBuilding a, CIGBuilding b)
	{
		if (a.unlockLevel > b.unlockLevel)
			return 1;

		if (a.unlockLevel < b.unlockLevel)
			return -1;
		
		var aGoldCost = Mathf.FloorToInt((float)a.PurchasePrice.GetValue("Gold"));
		var bGoldCost = Mathf.FloorToInt((float)b.PurchasePrice.GetValue("Gold"));
		
		if (aGoldCost < bGoldCost)
			return 1;
		
		if (aGoldCost > bGoldCost)
			return -1;

		return a.name.CompareTo(b.name);

	}
}
