using System;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    /// <summary>
    /// One line of a received Leverandørservice file, as LSPaymentHelper.GetReturnFiles parses it.
    /// Only the fields of the line's record type and transaction code are filled.
    /// </summary>
    internal class LSFieldsIN
    {
        public int LineNumber;
        public string RecordType;
        public string DataDeliveryType;
        public string TransactionCode;
        public DateTime CreationDate;
        public bool TestDelivery;
        public string DataSupplierNo;
        public string DataSupplierCVRCheck;
        public int NumberOfRecType042;
        public int NumberOfDebtors;
        public string CreditorNo;
        public string TaskNumber;
        public string CustomerNo;
        public string RemarkCommentCode;
        public string ErrorNumber;
        public string DebtorCVR;
        public string DebtorRegNum;
        public string DebtorAccNumber;
        public string CreditorRegNum;
        public string CreditorAccNumber;
        public DateTime PaymentDate;
        public DateTime ChangeDate;
        public string CurCreditorNo;
        public string CurCustomerNo;
        public string NewCreditorNo;
        public string NewCustomerNo;
        public double Amount;
        public double Amount1;
        public double Amount2;
        public double Amount3;
        public int NumberMandates;
        public int NumberCollection;
        public double AmountCollection;
        public int NumberDisbursement;
        public double AmountDisbursement;
    }

    /// <summary>
    /// One collection or disbursement of a sent Leverandørservice file (an 042 record), as LSFiles
    /// builds it.
    /// </summary>
    internal class LSFieldsOUT
    {
        public string TransactionCode;
        public string CustomerNo;
        public DateTime PaymentDate;
        public double Amount;
        public string DebtorRegNum;
        public string DebtorAccNumber;
        public int PaymentRefId;
        public string AdviceText;
    }
}
