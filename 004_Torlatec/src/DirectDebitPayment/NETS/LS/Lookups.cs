using System.Collections.Generic;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    /// <summary>
    /// Texts for the error numbers Nets puts in 0910/0920 receipt records. Numbers without a text
    /// here are shown by number only.
    /// </summary>
    internal static class Lookups
    {
        static readonly Dictionary<string, string> errors = new Dictionary<string, string>()
        {
            { "1266", "Mandatet kan ikke opdateres" },
            { "1375", "Mandatet er afmeldt (inaktivt)" },
        };

        public static string GetError(string errorNumber)
        {
            string text;
            if (errorNumber != null && errors.TryGetValue(errorNumber.Trim(), out text))
                return text;
            return "Fejlnummer " + errorNumber;
        }
    }
}
