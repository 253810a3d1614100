/*
 * Checks the value type that keeps an amount for each currency name. Arithmetic combines entries
 * by name and returns a new value without changing its operands. Equality ignores order, zero
 * entries and decimal scale. MissingCurrencies reports only what a price exceeds, and Round takes
 * a method and a number of places.
 */
using LanvoRix;
using Xunit;

namespace Game.Tests
{
    public class CurrenciesTests
    {
        /// <summary>
        /// The arguments alternate between name and decimal amount and are passed straight to the
        /// constructor.
        /// </summary>
        static Currencies C(params object[] values)
        {
            return new Currencies(values);
        }

        [Fact]
        public void ArithmeticKeepsEachCurrencyAndLeavesOperandsAlone()
        {
            var price = C("Cash", 100m, "Gold", 2m);
            var wallet = C("Cash", 150m);

            Assert.Equal(C("Cash", 250m, "Gold", 2m), price + wallet);
            // A currency held only by the right operand still appears, negated: Cash 150 − 100 =
            // 50 and Gold 0 − 2 = −2.
            Assert.Equal(C("Cash", 50m, "Gold", -2m), wallet - price);
            Assert.Equal(C("Cash", 150m, "Gold", 3m), price * 1.5m);
            Assert.Equal(C("Cash", 25m, "Gold", 0.5m), price / 4m);
            Assert.Equal(C("Cash", -100m, "Gold", -2m), -price);
            Assert.Equal(100m, price.GetValue("Cash"));
            Assert.Equal(150m, wallet.GetValue("Cash"));
            Assert.Equal(0m, wallet.GetValue("Gold"));
        }

        [Fact]
        public void EqualityIgnoresZeroEntriesAndOrder()
        {
            Assert.True(C("Gold", 0m) == new Currencies());
            // A null operand compares as an empty set, so a value whose only entry is zero equals
            // it.
            Assert.True(C("Gold", 0m) == null);
            Assert.True(C("Gold", 1m, "Cash", 2m) == C("Cash", 2m, "Gold", 1m));
            Assert.Contains(C("Cash", 1.0m), new System.Collections.Generic.HashSet<Currencies> { C("Cash", 1m) });
            Assert.True(C("Gold", 1m) != C("Gold", 2m));
            Assert.True(C("Cash", 1m) != null);
            // An int amount is rejected even though it could convert to decimal.
            Assert.Throws<System.ArgumentException>(() => C("Gold", 5));
        }

        [Fact]
        public void MissingCurrenciesListsOnlyTheShortfall()
        {
            var wallet = C("Cash", 30m, "Gold", 10m);
            var price = C("Cash", 50m, "Gold", 5m, "XP", 1m);

            // Cash 50 − 30 = 20 and XP 1 − 0 = 1 are short; only 5 of the 10 Gold held is needed,
            // so Gold is left out.
            Assert.Equal(C("Cash", 20m, "XP", 1m), wallet.MissingCurrencies(price));
            Assert.Equal(C("Gold", 5m), price.MissingCurrencies(wallet));
            Assert.True(wallet.MissingCurrencies(C("Cash", 30m)).IsEmpty());
        }

        [Fact]
        public void RoundingFollowsMethodAndPrecision()
        {
            var value = C("Cash", 2.345m, "Gold", 7.5m);

            Assert.Equal(C("Cash", 2m, "Gold", 8m), value.Round());
            // At two places 2.345 becomes 2.34, so a midpoint goes to the even digit.
            Assert.Equal(C("Cash", 2.34m, "Gold", 7.5m), value.Round(2));
            Assert.Equal(C("Cash", 2m, "Gold", 7m), value.Round(Currencies.RoundingMethod.Floor));
            Assert.Equal(C("Cash", 2.4m, "Gold", 7.5m), value.Round(Currencies.RoundingMethod.Ceiling, 1));
        }
    }
}
