namespace Torlatec.Common
{
    /// <summary>
    /// Currency, streamed as one byte; the members are the ISO 4217 codes. None (0) is no
    /// currency: an amount in the company's or the transaction's own currency.
    /// </summary>
    public enum Currencies : byte
    {
        None,
        Unknown = None,
        TransCurrency = None,
        DKK,
        EUR,
        USD,
        GBP,
        SEK,
        NOK,
        ISK,
        CHF,
        PLN,
        CZK,
        HUF,
        CAD,
        AUD,
        NZD,
        JPY,
        CNY,
        ZAR,
        RUB,
        TRY,
        INR,
        BRL,
        MXN,
        SGD,
        HKD,
        KRW,
        THB,
        AED,
    }

    public static class CurrencyUtil
    {
        /// <summary>
        /// False for the currencies that have no minor unit, so their amounts are whole numbers.
        /// </summary>
        public static bool HasDecimals(Currencies currency)
        {
            switch (currency)
            {
                case Currencies.ISK:
                case Currencies.JPY:
                case Currencies.KRW:
                    return false;
            }
            return true;
        }

        public static bool HasDecimals(byte currency) { return HasDecimals((Currencies)currency); }

        /// <summary>
        /// The ISO code, or null for no currency.
        /// </summary>
        public static string GetStringFromId(Currencies currency)
        {
            return currency == Currencies.None ? null : currency.ToString();
        }
    }
}
