/*
 * Defines the XmlSerializer classes for a pain.008.001.02 direct debit initiation. Document_EPC is
 * the root and holds one CstmrDrctDbtInitn, which carries a group header and an array of payment
 * instructions; each instruction carries the creditor party, account and agent and an array of
 * debtor transactions. Every type is bound to Pain008.Namespace, so the whole tree serializes into
 * that one XML namespace. Optional value-type elements are paired with an ignored bool "Specified"
 * member that XmlSerializer reads to decide whether to write the element. An element-name choice
 * is picked either by the runtime type of the value or by an enum.
 */
using System;
using System.Xml.Serialization;

namespace Torlatec.DirectDebitPayment.SEPA
{
    // ISO 20022 pain.008.001.02 (customer direct debit initiation) as SEPABuild fills it: element
    // names and order follow the public schema; only the elements the builder sets are declared.

    internal static class Pain008
    {
        /// <summary>
        /// Each XmlType and XmlRoot attribute below reads this constant, so changing it changes the
        /// namespace of every element in the document.
        /// </summary>
        public const string Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02";
    }

    /// <summary>
    /// XmlRoot renames the class to "Document", so the class name never appears in the output.
    /// </summary>
    [XmlType(Namespace = Pain008.Namespace)]
    [XmlRoot("Document", Namespace = Pain008.Namespace, IsNullable = false)]
    public class Document_EPC
    {
        public CustomerDirectDebitInitiationV02 CstmrDrctDbtInitn;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class CustomerDirectDebitInitiationV02
    {
        public GroupHeader39 GrpHdr;
        /// <summary>
        /// With XmlElement on an array, each instruction is written as a repeated PmtInf sibling,
        /// with no wrapper element around them.
        /// </summary>
        [XmlElement("PmtInf")]
        public PaymentInstructionInformation4[] PmtInf;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class GroupHeader39
    {
        public string MsgId;
        public DateTime CreDtTm;
        /// <summary>
        /// Kept as text, so the caller writes the count already formatted; the serializer does no
        /// conversion.
        /// </summary>
        public string NbOfTxs;
        public decimal CtrlSum;
        /// <summary>
        /// XmlSerializer writes CtrlSum only when this is true. The default false leaves CtrlSum
        /// out even when it has a value.
        /// </summary>
        [XmlIgnore]
        public bool CtrlSumSpecified;
        public PartyIdentification32 InitgPty;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PartyIdentification32
    {
        public string Nm;
        public PostalAddress6 PstlAdr;
        public Party6Choice Id;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PostalAddress6
    {
        public string Ctry;
        [XmlElement("AdrLine")]
        public string[] AdrLine;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class Party6Choice
    {
        /// <summary>
        /// The runtime type of Item picks the element name: an OrganisationIdentification4 is
        /// written as OrgId and a PersonIdentification5 as PrvtId. A value of any other type cannot
        /// be serialized.
        /// </summary>
        [XmlElement("OrgId", typeof(OrganisationIdentification4))]
        [XmlElement("PrvtId", typeof(PersonIdentification5))]
        public object Item;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class OrganisationIdentification4
    {
        [XmlElement("Othr")]
        public GenericOrganisationIdentification1[] Othr;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class GenericOrganisationIdentification1
    {
        public string Id;
        public OrganisationIdentificationSchemeName1Choice SchmeNm;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class OrganisationIdentificationSchemeName1Choice
    {
        [XmlElement("Cd")]
        public string Item;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PersonIdentification5
    {
        [XmlElement("Othr")]
        public GenericPersonIdentification1[] Othr;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class GenericPersonIdentification1
    {
        public string Id;
        public PersonIdentificationSchemeName1Choice SchmeNm;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PersonIdentificationSchemeName1Choice
    {
        /// <summary>
        /// Both choices are strings, so the type cannot pick the element. XmlChoiceIdentifier reads
        /// ItemElementName instead: with Prtry set, Item is written inside &lt;Prtry&gt;, and with
        /// Cd set, inside &lt;Cd&gt;.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName;
    }

    /// <summary>
    /// The member names must match the element names given on Item, because the serializer maps
    /// each enum value to the element of the same name.
    /// </summary>
    [XmlType(Namespace = Pain008.Namespace, IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        Cd,
        Prtry,
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PaymentInstructionInformation4
    {
        public string PmtInfId;
        public PaymentMethod2Code PmtMtd;
        public bool BtchBookg;
        /// <summary>
        /// Without this flag set to true, BtchBookg is left out of the output, both when it is
        /// false and when it is true.
        /// </summary>
        [XmlIgnore]
        public bool BtchBookgSpecified;
        public string NbOfTxs;
        public decimal CtrlSum;
        [XmlIgnore]
        public bool CtrlSumSpecified;
        public PaymentTypeInformation20 PmtTpInf;
        /// <summary>
        /// DataType "date" writes only the yyyy-MM-dd part and drops the time of day. CreDtTm has
        /// no DataType, so it is written as a full dateTime.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime ReqdColltnDt;
        public PartyIdentification32 Cdtr;
        public CashAccount16 CdtrAcct;
        public BranchAndFinancialInstitutionIdentification4 CdtrAgt;
        public ChargeBearerType1Code ChrgBr;
        /// <summary>
        /// The enum default is DEBT, its first member. The flag is what keeps an unset ChrgBr from
        /// being written as DEBT.
        /// </summary>
        [XmlIgnore]
        public bool ChrgBrSpecified;
        public PartyIdentification32 CdtrSchmeId;
        [XmlElement("DrctDbtTxInf")]
        public DirectDebitTransactionInformation9[] DrctDbtTxInf;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public enum PaymentMethod2Code
    {
        DD,
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public enum ChargeBearerType1Code
    {
        DEBT,
        CRED,
        SHAR,
        SLEV,
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public enum SequenceType1Code
    {
        FRST,
        RCUR,
        FNAL,
        OOFF,
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PaymentTypeInformation20
    {
        public ServiceLevel8Choice SvcLvl;
        public LocalInstrument2Choice LclInstrm;
        /// <summary>
        /// Without SeqTpSpecified, an unset SeqTp would be written as its default, FRST.
        /// </summary>
        public SequenceType1Code SeqTp;
        [XmlIgnore]
        public bool SeqTpSpecified;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class ServiceLevel8Choice
    {
        [XmlElement("Cd")]
        public string Item;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class LocalInstrument2Choice
    {
        [XmlElement("Cd")]
        public string Item;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class CategoryPurpose1Choice
    {
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName;
    }

    [XmlType(Namespace = Pain008.Namespace, IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        Cd,
        Prtry,
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class Purpose2Choice
    {
        [XmlElement("Cd")]
        public string Item;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class CashAccount16
    {
        public AccountIdentification4Choice Id;
        public string Ccy;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class AccountIdentification4Choice
    {
        /// <summary>
        /// IBAN is the only account form declared here, so every account is written with
        /// &lt;IBAN&gt;.
        /// </summary>
        [XmlElement("IBAN")]
        public string Item;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class BranchAndFinancialInstitutionIdentification4
    {
        public FinancialInstitutionIdentification7 FinInstnId;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class FinancialInstitutionIdentification7
    {
        public string BIC;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class GenericFinancialIdentification1
    {
        public string Id;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class DirectDebitTransactionInformation9
    {
        public PaymentIdentification1 PmtId;
        public ActiveOrHistoricCurrencyAndAmount InstdAmt;
        public DirectDebitTransaction6 DrctDbtTx;
        public BranchAndFinancialInstitutionIdentification4 DbtrAgt;
        public PartyIdentification32 Dbtr;
        public CashAccount16 DbtrAcct;
        public RemittanceInformation5 RmtInf;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class PaymentIdentification1
    {
        public string EndToEndId;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class ActiveOrHistoricCurrencyAndAmount
    {
        /// <summary>
        /// Ccy becomes an attribute and Value becomes the element text. For example, Ccy "EUR" and
        /// Value 12.50m give &lt;InstdAmt Ccy="EUR"&gt;12.50&lt;/InstdAmt&gt;; the number of
        /// decimals follows the decimal's own scale.
        /// </summary>
        [XmlAttribute]
        public string Ccy;
        [XmlText]
        public decimal Value;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class DirectDebitTransaction6
    {
        public MandateRelatedInformation6 MndtRltdInf;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class MandateRelatedInformation6
    {
        public string MndtId;
        [XmlElement(DataType = "date")]
        public DateTime DtOfSgntr;
        /// <summary>
        /// The signature date is written only when this flag is true, and then as a date only.
        /// </summary>
        [XmlIgnore]
        public bool DtOfSgntrSpecified;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class AmendmentInformationDetails6
    {
        public string OrgnlMndtId;
        public PartyIdentification32 OrgnlCdtrSchmeId;
        public CashAccount16 OrgnlDbtrAcct;
        public BranchAndFinancialInstitutionIdentification4 OrgnlDbtrAgt;
    }

    [XmlType(Namespace = Pain008.Namespace)]
    public class RemittanceInformation5
    {
        /// <summary>
        /// Each string is written as its own repeated Ustrd element.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd;
    }
}
