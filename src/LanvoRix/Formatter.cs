using System;
using System.Globalization;

namespace LanvoRix
{
    /// <summary>
    /// Formats numbers for the selected language; Reset picks the culture from a locale identifier.
    /// </summary>
    public class Formatter : Singleton<Formatter>
    {
        private CultureInfo _culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Takes an identifier such as "de-DE"; an unknown or empty one gives the invariant culture.
        /// </summary>
        public void Reset(string localeIdentifier)
        {
            _culture = CultureInfo.InvariantCulture;
            if (!string.IsNullOrEmpty(localeIdentifier))
            {
                try
                {
                    _culture = CultureInfo.GetCultureInfo(localeIdentifier);
                }
                catch (CultureNotFoundException)
                {
                }
            }
        }

        /// <summary>
        /// Whole amounts with group separators, e.g. 1234567 gives "1,234,567" in English.
        /// </summary>
        public string GameCurrency(decimal amount)
        {
            return GameCurrency(amount, 0);
        }

        public string GameCurrency(decimal amount, int decimals)
        {
            return amount.ToString("N" + decimals, _culture);
        }

        /// <summary>
        /// A fraction as a rounded whole percentage: 0.37 gives "37%".
        /// </summary>
        public string Percentage(float fraction)
        {
            return Integer((int)Math.Round(fraction * 100.0, MidpointRounding.AwayFromZero)) + "%";
        }

        public string Integer(int value)
        {
            return value.ToString("N0", _culture);
        }
    }
}
