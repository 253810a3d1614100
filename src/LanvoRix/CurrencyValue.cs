/*
 * CurrencyValue holds one currency amount as a name and a decimal. It keeps an invariant-culture
 * string copy for Unity serialization and parses it back lazily. Rounding, hashing and equality
 * all use the parsed value.
 */
using UnityEngine;

namespace LanvoRix {
[System.Serializable]
public class CurrencyValue {

    [UnityEngine.SerializeField]
	private string currency;
    [UnityEngine.SerializeField]
	private string stringValue;
	/// <summary>
	/// -1 means not yet parsed, so a real amount of -1 is parsed again from stringValue on each
	/// read.
	/// </summary>
	private decimal value = -1.0m;
	private int hash;
	
	public CurrencyValue() {
		
	}
	
	public CurrencyValue(string currency, decimal value) {
		this.currency = currency;
		this.value = value;
		this.stringValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public string Currency {
		get { return currency; }
	}
	
	public decimal Value {
		get { 
			if (value == -1.0m) {
				// A missing or empty string reads as zero.
				if (string.IsNullOrEmpty(stringValue)) {
					value = 0;
					stringValue = value.ToString();
				} else {
					value = decimal.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return value; 
		}
	}
	
	/// <summary>
	/// Scales by 10^precision, rounds to an integer, then scales back; e.g. 2.345 with Floor and
	/// precision 2 gives 234.5, then 234, then 2.34.
	/// </summary>
	public CurrencyValue Round(Currencies.RoundingMethod method, int precision) {
		decimal temp = Value;
		decimal factor = 1.0m;
		if (precision > 0) {
			for (int i=0; i<precision; ++i) {
				factor *= 10.0m;
			}
			temp *= factor;
		}
        switch (method) {
        case Currencies.RoundingMethod.Nearest:
            temp = System.Math.Round(temp);
            break;
        case Currencies.RoundingMethod.Floor:
            temp = System.Math.Floor(temp);
            break;
        case Currencies.RoundingMethod.Ceiling:
            temp = System.Math.Ceiling(temp);
            break;
        }
		if (precision > 0) {
            temp /= factor;
		}
		return new CurrencyValue(currency, temp);
	}
	
	public override int GetHashCode() {
		if( hash == 0 ){
			// The value's own hash, as 1 and 1.0 are equal but print differently.
			hash = (Currency ?? string.Empty).GetHashCode() ^ Value.GetHashCode();
		}
		return hash;
	}
	
	public override string ToString(){
		return string.Format("{0}:{1}", Currency, this.Value);
	}
	
	/// <summary>
	/// Equal when the currency names match and the parsed values are numerically equal, so 1 and
	/// 1.0 compare equal.
	/// </summary>
	public override bool Equals (object obj) {
		return obj is CurrencyValue && (Equals (((CurrencyValue)obj).Currency, this.Currency) && ((CurrencyValue)obj).Value == this.Value);
	}
}

}
