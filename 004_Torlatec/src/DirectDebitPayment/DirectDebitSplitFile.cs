/*
 * Pairs a directDebitId and a dataSupplierNo with a StringBuilder. The StringBuilder is created
 * empty at construction, and split file content is appended to it.
 */
using System.Text;

namespace Torlatec.DirectDebitPayment
{
    public class DirectDebitSplitFile
    {
        public string directDebitId { get; set; }
        public string dataSupplierNo { get; set; }
        public StringBuilder sbFileContent { get; set; }

        public DirectDebitSplitFile()
        {
            sbFileContent = new StringBuilder();
        }
    }
}
