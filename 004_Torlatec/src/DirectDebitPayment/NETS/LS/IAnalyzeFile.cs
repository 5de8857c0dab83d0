using System.Collections.Generic;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    /// <summary>
    /// Outcome of splitting a received file: Exclude marks a file kind that is not split (receipts),
    /// Unknown a file or delivery type the reader does not know.
    /// </summary>
    public enum DirectDebitFileResult
    {
        Success,
        Error,
        Exclude,
        Unknown
    }

    /// <summary>
    /// Splits one received direct-debit file into one part per creditor (direct debit id).
    /// </summary>
    public interface IAnalyzeFile
    {
        DirectDebitFileResult AnalyzeFile(string fileName, string fileContent, out List<DirectDebitSplitFile> lstDirectDebitSplitFile);
    }
}
