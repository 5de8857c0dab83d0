using System;
using System.Collections.Generic;

namespace Torlatec.DirectDebitPayment.SEPA
{
    public class GrpHdr
    {
        public string MsgId;
        public DateTime CreDtTm;
        /// <summary>
        /// Set to the count of all transactions in the file, as a string.
        /// </summary>
        public string NbOfTxs; //sum of CreditorPaymentInformation
        public decimal CtrlSum;
        public bool CtrlSumSpecified;
        public string Nm; //A Creditor name
        public string Ctry; //A Creditor address
        public string[] AdrLine; //A Creditor address
        public string OthrId; //A Creditor Identification
        /// <summary>
        /// Holds the creditor scheme name code.
        /// </summary>
        public string SchmeNmCd; //A Creditor Identification SEPA is standard, but also BANK may be used(some bank only support BANK)
    }

    public class PmtInf
    {
        public string PmtInfId; //same for all transactions for convenience for Creditor
        public PaymentMethod2Code PmtMtd; //Must be DD always!
        /// <summary>
        /// Only written when BtchBookgSpecified is true.
        /// </summary>
        public bool BtchBookg; //Batch true = one line payment where all transaction are added t a lump sum
        public bool BtchBookgSpecified;
        /// <summary>
        /// Count of transactions in this PmtInf only; GrpHdr.NbOfTxs counts the whole file.
        /// </summary>
        public int NbOfTxs;
        public decimal CtrlSum;
        public bool CtrlSumSpecified;
        public string SvcLvlCD;
        public string LclInstrmCD; //Core or B2B
        public SequenceType1Code SeqTp; //RCUR only when we support it
        public DateTime ReqdColltnDt; //date when debtors account is debited (D_payment)
        public string CdtrNm; //Creditor name
        public string CdtrCtry; //Creditor address
        public string[] CdtrAdrLine;
        public string CdtrAcctIBAN; //IBAN creditor
        public string CdtrAgtBIC; //BIC creditor (can be XXX)
        /// <summary>
        /// ChrgBr is never set by SEPACreateFile.
        /// </summary>
        public string ChrgBr; //SLEV always
        public string CdtrSchmeId; //CreditorID
        public string CdtrSchmeIdPrtry; //PID=private ID or BANK
        /// <summary>
        /// Owns the list passed in when the group was closed; the builder starts a new list for the
        /// next group.
        /// </summary>
        public List<DrctDbtTxInf> DrctDbtTxInfList;
        public bool NbOfTxsSpecified;
    }

    public class DrctDbtTxInf
    {
        public string EndToEndId; //sender refId
        public decimal InstdAmt; //Amount
        public string Ccy; //Currency, normally 3-chars
        public string MndtId; //debtors mandateId (sequential number working as refence to the debtor, normally number is sufficient, text as Name can be used)
        /// <summary>
        /// Filled from the mandate's activation date.
        /// </summary>
        public DateTime DtOfSgntr; //Activation date (MndtInfo) for the debtors mandateid-referenceid
        public string BIC; //debtors bank sort code (BIC)
        public string DbtrNm; //Debtors name
        public string DbtrCtry; //Debtors adress
        public string[] DbtrAdrLine; //Debtors adress
        public string DbtrAcctIBAN; //Debtors IBAN for the DebiteringsKonto
        public string[] Ustrd; //Debtor supplemental information (external message)
    }
}
