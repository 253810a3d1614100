using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IXBERO.Storage;

namespace LanvoRix {

/// <summary>
/// This class represents a price in one or several currencies.
/// </summary>
[System.Serializable]
public class Currencies : IStorable {

    [SerializeField]
    List<CurrencyValue> values = new List<CurrencyValue>();
	/// <summary>
	/// Cached hash of the non-zero values; 0 means not yet worked out, and SetValue resets it.
	/// </summary>
	int hash;

    public enum RoundingMethod
    {
        Nearest,
        Floor,
        Ceiling
    }

    /// <summary>
    /// Shared instance returned by Zero and NonNull; the operators never change their operands.
    /// </summary>
    static Currencies zero = new Currencies();

	#region Constructors

    public Currencies() {
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
	/// <param name="copyFrom">The currencies to copy.</param>
	public Currencies(Currencies copyFrom) {
        foreach (var value in copyFrom.values) {
            // SetValue keeps the list sorted by currency name, so the copy is sorted even if the
            // source is not.
            SetValue (value.Currency, value.Value);
        }
    }
	
	public Currencies(string currency, decimal value) {
		if( currency == null ){
			throw new System.ArgumentException("Currency can't be null.", "currency");
		}
		SetValue(currency, value);
	}
	
	/// <summary>
	/// Arguments alternate name and amount, e.g. ("Gold", 5m, "Cash", 2m); an int amount such as 5
	/// is rejected because decimal is required.
	/// </summary>
	public Currencies(params object[] currencyValues) {
		if (currencyValues != null) {
            if (currencyValues.Length%2 != 0) {
                throw new System.ArgumentException("Expected an even number of arguments.", "currencyValues");
            }
			for (int i=0; i<currencyValues.Length/2; ++i) {
                if (!(currencyValues[i*2] is string)) {
                    throw new System.ArgumentException("Expected argument "+(i*2+1)+" to be a string.", "currencyValues");
				}
				if (!(currencyValues[i*2 + 1] is decimal)) {
					throw new System.ArgumentException("Expected argument "+(i*2+2)+" to be a decimal.", "currencyValues");
				}
				SetValue((string)currencyValues[i*2], (decimal)currencyValues[i*2+1]);
			}
		}
	}

    private Currencies(List<CurrencyValue> values) {
        if (values != null) {
            // Takes the list without copying it, so callers must hand in a list they no longer
            // change.
            this.values = values;
        }
    }

    public static Currencies Zero {
        get { return zero; }
    }

    public static Currencies NonNull(Currencies c) {
        if (object.ReferenceEquals (c, null)) {
            return zero;
        }
        return c;
    }
    #endregion
	
    public decimal GetValue(string currency) {
		int i = IndexOfCurrency(currency);
        if (i < 0) {
            return 0.0m;
        }
		return values[i].Value;
	}
	
	/// <summary>
	/// Check whether this object represents a value of 0 in all currencies.
	/// </summary>
	/// <returns>Whether this object represents 0.</returns>
    public bool IsEmpty() {
		foreach( var c in values ){
			if( c.Value != 0.0m ){
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Check whether this object holds an entry for one particular currency.
	/// </summary>
	/// <param name="currency">The currency to check.</param>
	/// <returns>Whether this object holds an entry for the given currency.</returns>
    public bool Contains(string currency) {
		return IndexOfCurrency(currency) >= 0;
	}
	
	/// <summary>
	/// Check whether this object represents a positive value of one particular currency.
	/// </summary>
	/// <param name="currency">The currency to check.</param>
	/// <returns>Whether this object represents a positive value in the given currency.</returns>
    public bool ContainsPositive(string currency) {
		int i = IndexOfCurrency(currency);
		if (i < 0) {
			return false;
		}
		return values[i].Value > 0;
	}
	
	public bool ContainsApproximate(string currency) {
		int i = IndexOfCurrency(currency);
		if (i < 0) {
			return false;
		}
		// Compared as a float, so tiny decimal amounts that round to near zero count as absent.
		return !Mathf.Approximately((float)GetValue(currency), 0);
	}

    /// <summary>
    /// Get all currencies in this instance that 'c' is missing
    /// </summary>
    public Currencies MissingCurrencies(Currencies c)
    {
        var result = new List<CurrencyValue>();

        foreach (var currency in c.values)
        {
            // Example: this has Gold 3 and c has Gold 5, so the result holds Gold 2; currencies
            // only in this are ignored.
            var missingValue = GetValue(currency.Currency) - currency.Value;

            if (missingValue < 0)
            {
                var missingCurrency = new CurrencyValue(currency.Currency, -missingValue);
                result.Add(missingCurrency);
            }
        }

        return new Currencies(result);
    }

	/// <summary>
	/// Round this instance.
	/// Shortcut for Round(RoundingMethod.Nearest, 0). 
	/// </summary>
    public Currencies Round() {
		return Round(RoundingMethod.Nearest, 0);
	}
	
	/// <summary>
	/// Round this instance using the specified rounding method. Uses a precision of 0.
	/// </summary>
	/// <param name="method">The rounding method to use.</param>
    public Currencies Round(RoundingMethod method) {
		return Round(method, 0);
	}
	
	/// <summary>
	/// Round this instance using the standard rounding method and the specified precision.
	/// </summary>
	/// <param name="precision">The precision to use.</param>
    public Currencies Round(int precision) {
		return Round(RoundingMethod.Nearest, precision);
	}
	
	/// <summary>
	/// Round this instance using the specified rounding method and precision.
	/// </summary>
	/// <param name="method">The rounding method to use</param>
	/// <param name="precision">The precision number.
	/// If this number is equal to 0, the value will be rounded to an integer. For a value of 1,
	/// the result will be rounded to 1/10th, for 2 1/100th and so on.</param>
    public Currencies Round(RoundingMethod method, int precision) {
		var rounded = new List<CurrencyValue>();
		foreach( CurrencyValue value in values ){
			// Example: 2.345 with Nearest and precision 2 becomes 234.5 and then 234, giving 2.34,
			// since Math.Round(decimal) rounds halves to even.
			rounded.Add(value.Round(method, precision));
		}
		return new Currencies(rounded);
	}

    #region Private methods
    int IndexOfCurrency(string currency) {
		if( currency == null ){
			return -1;
		}
        for (int i = 0; i < values.Count; ++i) {
            if (currency.Equals (values[i].Currency)) {
                return i;
            }
        }
        return -1;
    }

    void SetValue(string currency, decimal value) {
		int i = IndexOfCurrency(currency);
		if (i < 0) {
            if (currency != null) {
                i = 0;
                // Inserts after any equal or smaller names in ordinal-culture compare order,
                // keeping the list sorted; Equals depends on this order.
                while (i < values.Count && string.Compare(currency, values[i].Currency) >= 0) {
                    ++i;
                }
                values.Insert(i, new CurrencyValue(currency, value));
            }
		} else {
			values[i] = new CurrencyValue(currency, value);
		}
		hash = 0;
    }
    #endregion

    #region IStorable implementation
    void IStorable.FromStorage(IDictionary<string, object> dict) {
        // Stored values are added in dictionary order without sorting, unlike SetValue.
        values.Clear();
        foreach (var pair in dict) {
            // The stored object must be a boxed decimal; any other numeric type fails the cast.
            values.Add(new CurrencyValue(pair.Key, (decimal)pair.Value));
        }
    }

    IDictionary<string, object> IStorable.ToStorage() {
        var result = new Dictionary<string, object>(values.Count);
        foreach (var value in values) {
            result[value.Currency] = value.Value;
        }
        return result;
    }
    #endregion

    #region Object implementation
    public override int GetHashCode() {
        if (hash == 0) {
            // Zero entries are left out, as Equals ignores them.
            foreach (var value in values) {
                if (value.Value != 0.0m) {
                    hash = hash * 31 + value.GetHashCode ();
                }
            }
        }
		return hash;
	}
	
	public override string ToString() {
		StringBuilder sb = new StringBuilder();
		sb.Append("{");
		int count = 0;
		foreach( CurrencyValue c in values ){
			if( count > 0 ){
				sb.Append(",");
			}
			sb.Append(c.ToString());
			++count;
		}
		sb.Append("}");
		return sb.ToString();
	}

    public override bool Equals (object obj) {
        if( obj is Currencies ){
			// Zero entries are dropped on both sides, so {Gold:0} equals an empty instance.
			var myCurrencies = values == null ? new List<CurrencyValue>() : new List<CurrencyValue>(values);
            var otherCurrencies = ((Currencies)obj).values == null ? new List<CurrencyValue>() : new List<CurrencyValue>(((Currencies)obj).values);
            myCurrencies.RemoveAll(cv => cv.Value == 0.0m);
            otherCurrencies.RemoveAll(cv => cv.Value == 0.0m);
            if (myCurrencies.Count != otherCurrencies.Count) {
                return false;
            }
            for( int i=0; i<myCurrencies.Count; ++i ){
                // Entries are compared by position, which relies on both lists being sorted the
                // same way.
                if (!Object.Equals(myCurrencies[i].Currency, otherCurrencies[i].Currency) ||
                    myCurrencies[i].Value != otherCurrencies[i].Value) {
					return false;
				}
			}
			return true;
		}
		return false;
    }
    #endregion

    #region Operators
    /// <summary>
    /// Check whether two Currency instances are equal.
    /// </summary>
    /// <param name="c1">The first Currency instance.</param>
    /// <param name="c2">The second Currency instance.</param>
    /// <returns>(c1 == c2).</returns>
    public static bool operator == (Currencies c1, Currencies c2) {
        if (object.ReferenceEquals (c1, c2)) {
            return true;
        }
        if (object.ReferenceEquals (c1, null)) {
            // A null operand counts as equal to any instance that is zero in every currency.
            return c2.IsEmpty ();
        }
        if (object.ReferenceEquals (c2, null)) {
            return c1.IsEmpty ();
        }
        return Object.Equals (c1, c2);
    }

    /// <summary>
    /// Check whether two Currency instances are different.
    /// </summary>
    /// <param name="c1">The first Currency instance.</param>
    /// <param name="c2">The second Currency instance.</param>
    /// <returns>(c1 != c2).</returns>
    public static bool operator != (Currencies c1, Currencies c2) {
        if (object.ReferenceEquals (c1, c2)) {
            return false;
        }
        if (object.ReferenceEquals (c1, null)) {
            return !c2.IsEmpty ();
        }
        if (object.ReferenceEquals (c2, null)) {
            return !c1.IsEmpty ();
        }
        return !Object.Equals (c1, c2);
    }

    /// <summary>
    /// Invert a Currencies instance.
    /// </summary>
    /// <param name="c">The Currencies instance whose values we want to invert.</param>
    /// <returns>-c.</returns>
    public static Currencies operator - (Currencies c) {
        if (object.ReferenceEquals (c, null)) {
            return null;
        }
        var values = new List<CurrencyValue>();

        foreach (var cv in c.values) {
            var v = new CurrencyValue (cv.Currency, -cv.Value);
            values.Add(v);
        }
        return new Currencies (values);
    }

	/// <summary>
	/// Adds two Currencies instances.
	/// </summary>
	/// <param name="c1">The first operand.</param>
	/// <param name="c2">The second operand.</param>
	/// <returns>c1 + c2</returns>
	public static Currencies operator +(Currencies c1, Currencies c2) {
        if (object.ReferenceEquals (c1, null)) {
            if (object.ReferenceEquals (c2, null)) {
                return null;
            }
            return c2;
        }
        if (object.ReferenceEquals (c2, null)) {
            return c1;
        }
        var values = new List<CurrencyValue>(c1.values);
        var result = new Currencies (values);

        foreach (var c in c2.values) {
            result.SetValue (c.Currency, result.GetValue (c.Currency) + c.Value);
        }
        // The list was filled in place through result, so this shares the same sums.
        return new Currencies (values);
	}
	
	/// <summary>
	/// Subtracts two Currencies instances.
	/// </summary>
	/// <param name="c1">The first operand.</param>
	/// <param name="c2">The second operand.</param>
	/// <returns>c1 - c2</returns>
	public static Currencies operator - (Currencies c1, Currencies c2) {
        if (object.ReferenceEquals (c1, null)) {
            if (object.ReferenceEquals (c2, null)) {
                return null;
            }
            return -c2;
        }
        if (object.ReferenceEquals (c2, null)) {
            return c1;
        }
        var values = new List<CurrencyValue>(c1.values);
        var result = new Currencies (values);

        foreach (var c in c2.values) {
            result.SetValue(c.Currency, result.GetValue(c.Currency) - c.Value);
        }
        return new Currencies (values);
	}

	/// <summary>
	/// Multiply a Currencies instance by a number.
	/// </summary>
	/// <param name="c">A Currencies instance.</param>
	/// <param name="m">A number</param>
	/// <returns>c * m</returns>
	public static Currencies operator * (Currencies c, decimal m) {
        if (object.ReferenceEquals (c, null)) {
            return null;
        }
        var values = new List<CurrencyValue>();

        foreach (var cv in c.values) {
            var v = new CurrencyValue(cv.Currency, cv.Value * m);
            values.Add(v);
        }
        return new Currencies(values);
	}
	
	public static Currencies operator * (decimal m, Currencies c) {
		return c * m;
	}
	
	public static Currencies operator / (Currencies c, decimal d) {
        if (object.ReferenceEquals (c, null)) {
            return null;
        }
        var values = new List<CurrencyValue>();

        foreach (var cv in c.values) {
			var v = new CurrencyValue(cv.Currency, cv.Value / d);
            values.Add(v);
        }
        return new Currencies(values);
	}
	#endregion
}

}
