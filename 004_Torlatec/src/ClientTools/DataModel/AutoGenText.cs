/*
 * Supplies the bindable client models for creditor and debtor layout groups, plus the localized
 * captions their labels use. LayoutGroupClientText exposes static string properties that build
 * each caption from Localization.lookup keys on every read. The Display attributes on the two
 * model classes name those properties through ResourceType, so DataAnnotations resolves a label by
 * matching Display.Name to a public static property of that type. Both model classes keep their
 * values in backing fields inherited from their Torlatec.DataModel base classes. Every setter
 * writes the field and then raises PropertyChanged with the property's own name, so a bound view
 * rereads the value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Caption source for Display attributes. Each member is a property rather than a stored field,
    /// so the text is fetched again on every read and follows whatever Localization.lookup
    /// currently returns for its key.
    /// </summary>
    public class LayoutGroupClientText
    {
        /// <summary>
        /// Report captions join the "Report" text and a document text with ": ". For example, if
        /// lookup gives "Report" and "Statement", StatementRep reads "Report: Statement". These
        /// property names must stay equal to the Display.Name values that refer to them, or
        /// DataAnnotations cannot resolve the label.
        /// </summary>
        static public string StatementRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("Statement")); } }
        /// <summary>
        /// The currency variants use their own lookup keys, here "StatementCurrency", instead of
        /// adding a third part as StatementCurEmail does further down.
        /// </summary>
        static public string StatementCurRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("StatementCurrency")); } }
        static public string CollectionRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("CollectionLetter")); } }
        static public string InterestNoteRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("InterestNote")); } }
        static public string InvoiceRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("Invoice")); } }
        static public string CreditnoteRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("Creditnote")); } }
        static public string PacknoteRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("Packnote")); } }
        static public string OrderConfirmationRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("OrderConfirmation")); } }
        static public string OfferRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("Offer")); } }
        static public string PurchaseOrderRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("PurchaseOrder")); } }
        /// <summary>
        /// The purchase pack note caption is built from the "CreditorPackNote" key, not from a key
        /// named after the property.
        /// </summary>
        static public string PurchasePackNoteRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("CreditorPackNote")); } }
        /// <summary>
        /// The requisition caption uses the "Requisition" key.
        /// </summary>
        static public string PurchaseRequisitionRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("Requisition")); } }
        static public string PurchaseRequestRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("PurchaseRequest")); } }
        static public string PurchaseInvoiceRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("PurchaseInvoice")); } }
        static public string InterestNoteCurRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("InterestNoteCurrency")); } }
        static public string CollectionCurRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("CollectionLetterCurrency")); } }
        /// <summary>
        /// Built from the "PickingList" key. The debtor model's PickingListRep property refers to
        /// this caption by the name SalesPickingListRep.
        /// </summary>
        static public string SalesPickingListRep { get { return string.Format("{0}: {1}", Torlatec.ClientTools.Localization.lookup("Report"), Torlatec.ClientTools.Localization.lookup("PickingList")); } }

        /// <summary>
        /// Single-lookup document captions. The debtor model uses them to label its
        /// CompanyDocumentLayout key fields Invoice through Offer.
        /// </summary>
        static public string Invoice { get { return Torlatec.ClientTools.Localization.lookup("Invoice"); } }
        static public string Creditnote { get { return Torlatec.ClientTools.Localization.lookup("Creditnote"); } }
        static public string Packnote { get { return Torlatec.ClientTools.Localization.lookup("Packnote"); } }
        static public string OrderConfirmation { get { return Torlatec.ClientTools.Localization.lookup("OrderConfirmation"); } }
        static public string Offer { get { return Torlatec.ClientTools.Localization.lookup("Offer"); } }
        /// <summary>
        /// Bank field captions: BankAccount labels the NationalBank properties and BankGiro labels
        /// the FIK properties in both models.
        /// </summary>
        static public string BankAccount { get { return Torlatec.ClientTools.Localization.lookup("BankAccount"); } }
        static public string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        static public string BankGiro { get { return Torlatec.ClientTools.Localization.lookup("BankGiro"); } }

        /// <summary>
        /// Email captions put the document text first and the "Email" text after it, separated by a
        /// space. For example, "Invoice" and "Email" give "Invoice Email".
        /// </summary>
        static public string InvoiceEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Invoice"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string CreditnoteEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Creditnote"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string PacknoteEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Packnote"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string OrderConfirmationEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("OrderConfirmation"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string OfferEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Offer"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string StatementEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Statement"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        /// <summary>
        /// The only three-part caption. The "Currency" text comes before the statement text, so
        /// lookups returning "Currency", "Statement" and "Email" give "Currency Statement Email".
        /// </summary>
        static public string StatementCurEmail { get { return string.Format("{0} {1} {2}", Torlatec.ClientTools.Localization.lookup("Currency"), Torlatec.ClientTools.Localization.lookup("Statement"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        /// <summary>
        /// Uses the "Collection" key, whereas CollectionRep above uses "CollectionLetter".
        /// </summary>
        static public string CollectionEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Collection"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string InterestNoteEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("InterestNote"), Torlatec.ClientTools.Localization.lookup("Email")); } }

        /// <summary>
        /// Purchase-side email captions, referred to by the email properties of
        /// CreditorLayoutGroupClient.
        /// </summary>
        static public string PurchaseOrderEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("PurchaseOrder"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string RequisitionEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Requisition"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string PurchasePacknoteEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("CreditorPackNote"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string PurchaseRequestEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("PurchaseRequest"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string PurchaseInvoiceEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("PurchaseInvoice"), Torlatec.ClientTools.Localization.lookup("Email")); } }
        static public string PurchaseCreditnoteEmail { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("CreditNote"), Torlatec.ClientTools.Localization.lookup("Email")); } }

    }

    /// <summary>
    /// Bindable model for a creditor layout group, registered under the "CreditorLayoutGroups"
    /// label key. It layers change notification and validation and display metadata over the
    /// storage inherited from CreditorLayoutGroup.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "CreditorLayoutGroups")]
    public class CreditorLayoutGroupClient : Torlatec.DataModel.CreditorLayoutGroup, INotifyPropertyChanged
    {
        /// <summary>
        /// Name is mandatory and at most 30 characters. These are DataAnnotations rules, so they
        /// apply where a validator or editor reads the attributes, not inside the setter.
        /// </summary>
        [StringLength(30)]
        [Display(Name = "Name", ResourceType = typeof(LayoutGroupClientText))]
        [Required]
        public string Name
        {
            get { return _Name; }
            // The setter neither compares old and new values nor enforces the length limit, so
            // every assignment raises PropertyChanged, even one that stores the same value.
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        /// <summary>
        /// Labelled through DCGroupText rather than LayoutGroupClientText. The backing field is
        /// _Default, so the notification name follows the property, not the field.
        /// </summary>
        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
        public bool IsDefault
        {
            get { return _Default; }
            set { _Default = value; NotifyPropertyChanged("IsDefault"); }
        }

        [Display(Name = "PurchaseOrderRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseOrderRep
        {
            get { return _PurchaseOrderRep; }
            set { _PurchaseOrderRep = value; NotifyPropertyChanged("PurchaseOrderRep"); }
        }

        /// <summary>
        /// The property spells PackNote while the field is _PurchasePacknoteRep. The string passed
        /// to NotifyPropertyChanged must match the property name, since that is what bindings
        /// listen for.
        /// </summary>
        [Display(Name = "PurchasePackNoteRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchasePackNoteRep
        {
            get { return _PurchasePacknoteRep; }
            set { _PurchasePacknoteRep = value; NotifyPropertyChanged("PurchasePackNoteRep"); }
        }

        [Display(Name = "PurchaseRequisitionRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseRequisitionRep
        {
            get { return _PurchaseRequisitionRep; }
            set { _PurchaseRequisitionRep = value; NotifyPropertyChanged("PurchaseRequisitionRep"); }
        }

        [Display(Name = "PurchaseRequestRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseRequestRep
        {
            get { return _PurchaseRequestRep; }
            set { _PurchaseRequestRep = value; NotifyPropertyChanged("PurchaseRequestRep"); }
        }

        [Display(Name = "PurchaseInvoiceRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseInvoiceRep
        {
            get { return _PurchaseInvoiceRep; }
            set { _PurchaseInvoiceRep = value; NotifyPropertyChanged("PurchaseInvoiceRep"); }
        }

        /// <summary>
        /// Reuses the CreditnoteRep caption, so its label reads the same as the debtor credit note
        /// report.
        /// </summary>
        [Display(Name = "CreditnoteRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseCreditnoteRep
        {
            get { return _PurchaseCreditnoteRep; }
            set { _PurchaseCreditnoteRep = value; NotifyPropertyChanged("PurchaseCreditnoteRep"); }
        }

        [Display(Name = "PurchaseOrderEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseOrderEmail
        {
            get { return _PurchaseOrderEmail; }
            set { _PurchaseOrderEmail = value; NotifyPropertyChanged("PurchaseOrderEmail"); }
        }

        [Display(Name = "PurchaseRequestEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseRequestEmail
        {
            get { return _PurchaseRequestEmail; }
            set { _PurchaseRequestEmail = value; NotifyPropertyChanged("PurchaseRequestEmail"); }
        }

        /// <summary>
        /// The property is PurchaseRequisitionEmail, but its caption is RequisitionEmail, the name
        /// under which LayoutGroupClientText provides that text.
        /// </summary>
        [Display(Name = "RequisitionEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseRequisitionEmail
        {
            get { return _PurchaseRequisitionEmail; }
            set { _PurchaseRequisitionEmail = value; NotifyPropertyChanged("PurchaseRequisitionEmail"); }
        }

        [Display(Name = "PurchasePacknoteEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchasePacknoteEmail
        {
            get { return _PurchasePacknoteEmail; }
            set { _PurchasePacknoteEmail = value; NotifyPropertyChanged("PurchasePacknoteEmail"); }
        }

        [Display(Name = "PurchaseInvoiceEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseInvoiceEmail
        {
            get { return _PurchaseInvoiceEmail; }
            set { _PurchaseInvoiceEmail = value; NotifyPropertyChanged("PurchaseInvoiceEmail"); }
        }

        [Display(Name = "PurchaseCreditnoteEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PurchaseCreditnoteEmail
        {
            get { return _PurchaseCreditnoteEmail; }
            set { _PurchaseCreditnoteEmail = value; NotifyPropertyChanged("PurchaseCreditnoteEmail"); }
        }

        /// <summary>
        /// Without ResourceType, Display.Name itself is the label, so the caption is the literal
        /// "IBAN". The value may hold up to 40 characters.
        /// </summary>
        [Display(Name = "IBAN")]
        [StringLength(40)]
        public string IBAN
        {
            get { return _IBAN; }
            set { _IBAN = value; NotifyPropertyChanged("IBAN"); }
        }

        /// <summary>
        /// NationalBank is captioned BankAccount and limited to 30 characters.
        /// </summary>
        [StringLength(30)]
        [Display(Name = "BankAccount", ResourceType = typeof(LayoutGroupClientText))]
        public string NationalBank
        {
            get { return _NationalBank; }
            set { _NationalBank = value; NotifyPropertyChanged("NationalBank"); }
        }

        /// <summary>
        /// Capped at 11 characters, the length of a full BIC including branch code.
        /// </summary>
        [StringLength(11)]
        [Display(Name = "SWIFT")]
        public string SWIFT
        {
            get { return _SWIFT; }
            set { _SWIFT = value; NotifyPropertyChanged("SWIFT"); }
        }

        /// <summary>
        /// FIK is limited to 10 characters and captioned with the BankGiro text.
        /// </summary>
        [StringLength(10)]
        [Display(Name = "BankGiro", ResourceType = typeof(LayoutGroupClientText))]
        public string FIK
        {
            get { return _FIK; }
            set { _FIK = value; NotifyPropertyChanged("FIK"); }
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by each setter in this class, with the changed property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            // With no subscriber the delegate is null. The check keeps a setter from throwing when
            // nothing is bound to the object.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        /// <summary>
        /// Returns the object itself. JsonIgnore keeps the serializer from following a property
        /// that points back to its own instance.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolved through Global.CompanyRef with the inherited CompanyId on every read. Nothing
        /// is cached, so the result follows the current state of that lookup.
        /// </summary>
        [Torlatec.ClientTools.DataModel.Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Debtor counterpart of the creditor model, registered under the "DebtorLayoutGroups" label
    /// key. It carries sales report layouts, CompanyDocumentLayout keys per document type, bank
    /// details and email fields.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "DebtorLayoutGroups")]
    public class DebtorLayoutGroupClient : Torlatec.DataModel.DebtorLayoutGroup, INotifyPropertyChanged
    {
        /// <summary>
        /// Same rules as the creditor Name: required and at most 30 characters.
        /// </summary>
        [StringLength(30)]
        [Display(Name = "Name", ResourceType = typeof(LayoutGroupClientText))]
        [Required]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        /// <summary>
        /// Report properties hold plain strings. Their captions come from the Rep entries of
        /// LayoutGroupClientText, e.g. "Report: Statement".
        /// </summary>
        [Display(Name = "StatementRep", ResourceType = typeof(LayoutGroupClientText))]
        public string StatementRep
        {
            get { return _StatementRep; }
            set { _StatementRep = value; NotifyPropertyChanged("StatementRep"); }
        }

        /// <summary>
        /// The currency variant of each report has its own property and its own caption key, so
        /// currency and non-currency layouts are stored separately.
        /// </summary>
        [Display(Name = "StatementCurRep", ResourceType = typeof(LayoutGroupClientText))]
        public string StatementCurRep
        {
            get { return _StatementCurRep; }
            set { _StatementCurRep = value; NotifyPropertyChanged("StatementCurRep"); }
        }

        [Display(Name = "CollectionRep", ResourceType = typeof(LayoutGroupClientText))]
        public string CollectionRep
        {
            get { return _CollectionRep; }
            set { _CollectionRep = value; NotifyPropertyChanged("CollectionRep"); }
        }

        [Display(Name = "CollectionCurRep", ResourceType = typeof(LayoutGroupClientText))]
        public string CollectionCurRep
        {
            get { return _CollectionCurRep; }
            set { _CollectionCurRep = value; NotifyPropertyChanged("CollectionCurRep"); }
        }

        [Display(Name = "InterestNoteRep", ResourceType = typeof(LayoutGroupClientText))]
        public string InterestNoteRep
        {
            get { return _InterestNoteRep; }
            set { _InterestNoteRep = value; NotifyPropertyChanged("InterestNoteRep"); }
        }

        [Display(Name = "InterestNoteCurRep", ResourceType = typeof(LayoutGroupClientText))]
        public string InterestNoteCurRep
        {
            get { return _InterestNoteCurRep; }
            set { _InterestNoteCurRep = value; NotifyPropertyChanged("InterestNoteCurRep"); }
        }

        [Display(Name = "InvoiceRep", ResourceType = typeof(LayoutGroupClientText))]
        public string InvoiceRep
        {
            get { return _InvoiceRep; }
            set { _InvoiceRep = value; NotifyPropertyChanged("InvoiceRep"); }
        }

        [Display(Name = "CreditnoteRep", ResourceType = typeof(LayoutGroupClientText))]
        public string CreditnoteRep
        {
            get { return _CreditnoteRep; }
            set { _CreditnoteRep = value; NotifyPropertyChanged("CreditnoteRep"); }
        }

        [Display(Name = "PacknoteRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PacknoteRep
        {
            get { return _PacknoteRep; }
            set { _PacknoteRep = value; NotifyPropertyChanged("PacknoteRep"); }
        }

        [Display(Name = "OrderConfirmationRep", ResourceType = typeof(LayoutGroupClientText))]
        public string OrderConfirmationRep
        {
            get { return _OrderConfirmationRep; }
            set { _OrderConfirmationRep = value; NotifyPropertyChanged("OrderConfirmationRep"); }
        }

        [Display(Name = "OfferRep", ResourceType = typeof(LayoutGroupClientText))]
        public string OfferRep
        {
            get { return _OfferRep; }
            set { _OfferRep = value; NotifyPropertyChanged("OfferRep"); }
        }

        /// <summary>
        /// The property is PickingListRep, but its Display name is SalesPickingListRep, and the
        /// notification uses the property name.
        /// </summary>
        [Display(Name = "SalesPickingListRep", ResourceType = typeof(LayoutGroupClientText))]
        public string PickingListRep
        {
            get { return _PickingListRep; }
            set { _PickingListRep = value; NotifyPropertyChanged("PickingListRep"); }
        }

        /// <summary>
        /// Invoice through Offer are each marked as keys into the CompanyDocumentLayout table, so a
        /// value is expected to match a key there. The setter itself does not check this.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CompanyDocumentLayout))]
        [Display(Name = "Invoice", ResourceType = typeof(LayoutGroupClientText))]
        public string Invoice
        {
            get { return _Invoice; }
            set { _Invoice = value; NotifyPropertyChanged("Invoice"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CompanyDocumentLayout))]
        [Display(Name = "Creditnote", ResourceType = typeof(LayoutGroupClientText))]
        public string Creditnote
        {
            get { return _Creditnote; }
            set { _Creditnote = value; NotifyPropertyChanged("Creditnote"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CompanyDocumentLayout))]
        [Display(Name = "Packnote", ResourceType = typeof(LayoutGroupClientText))]
        public string Packnote
        {
            get { return _Packnote; }
            set { _Packnote = value; NotifyPropertyChanged("Packnote"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CompanyDocumentLayout))]
        [Display(Name = "OrderConfirmation", ResourceType = typeof(LayoutGroupClientText))]
        public string OrderConfirmation
        {
            get { return _OrderConfirmation; }
            set { _OrderConfirmation = value; NotifyPropertyChanged("OrderConfirmation"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CompanyDocumentLayout))]
        [Display(Name = "Offer", ResourceType = typeof(LayoutGroupClientText))]
        public string Offer
        {
            get { return _Offer; }
            set { _Offer = value; NotifyPropertyChanged("Offer"); }
        }

        /// <summary>
        /// The bank fields repeat the creditor model's limits: IBAN 40, NationalBank 30, SWIFT 11
        /// and FIK 10 characters.
        /// </summary>
        [Display(Name = "IBAN")]
        [StringLength(40)]
        public string IBAN
        {
            get { return _IBAN; }
            set { _IBAN = value; NotifyPropertyChanged("IBAN"); }
        }

        [StringLength(30)]
        [Display(Name = "BankAccount", ResourceType = typeof(LayoutGroupClientText))]
        public string NationalBank
        {
            get { return _NationalBank; }
            set { _NationalBank = value; NotifyPropertyChanged("NationalBank"); }
        }

        /// <summary>
        /// BankName appears only on the debtor model. It allows up to 50 characters and is
        /// captioned through CompanyClientText.
        /// </summary>
        [StringLength(50)]
        [Display(Name = "BankName", ResourceType = typeof(CompanyClientText))]
        public string BankName
        {
            get { return _BankName; }
            set { _BankName = value; NotifyPropertyChanged("BankName"); }
        }

        [StringLength(11)]
        [Display(Name = "SWIFT")]
        public string SWIFT
        {
            get { return _SWIFT; }
            set { _SWIFT = value; NotifyPropertyChanged("SWIFT"); }
        }


        [StringLength(10)]
        [Display(Name = "BankGiro", ResourceType = typeof(LayoutGroupClientText))]
        public string FIK
        {
            get { return _FIK; }
            set { _FIK = value; NotifyPropertyChanged("FIK"); }
        }

        /// <summary>
        /// Same default flag as the creditor model, backed by the inherited _Default field.
        /// </summary>
        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
        public bool IsDefault
        {
            get { return _Default; }
            set { _Default = value; NotifyPropertyChanged("IsDefault"); }
        }

        /// <summary>
        /// Sales email fields are captioned by the matching Email entries of LayoutGroupClientText,
        /// which put the document text before the "Email" text.
        /// </summary>
        [Display(Name = "InvoiceEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string InvoiceEmail
        {
            get { return _InvoiceEmail; }
            set { _InvoiceEmail = value; NotifyPropertyChanged("InvoiceEmail"); }
        }

        [Display(Name = "CreditnoteEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string CreditnoteEmail
        {
            get { return _CreditnoteEmail; }
            set { _CreditnoteEmail = value; NotifyPropertyChanged("CreditnoteEmail"); }

        }

        [Display(Name = "PacknoteEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string PacknoteEmail
        {
            get { return _PacknoteEmail; }
            set { _PacknoteEmail = value; NotifyPropertyChanged("PacknoteEmail"); }

        }

        [Display(Name = "OrderConfirmationEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string OrderConfirmationEmail
        {
            get { return _OrderConfirmationEmail; }
            set { _OrderConfirmationEmail = value; NotifyPropertyChanged("OrderConfirmationEmail"); }

        }

        [Display(Name = "OfferEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string OfferEmail
        {
            get { return _OfferEmail; }
            set { _OfferEmail = value; NotifyPropertyChanged("OfferEmail"); }
        }

        [Display(Name = "StatementEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string StatementEmail
        {
            get { return _StatementEmail; }
            set { _StatementEmail = value; NotifyPropertyChanged("StatementEmail"); }
        }

        /// <summary>
        /// Its caption is the three-part one, with the currency text leading.
        /// </summary>
        [Display(Name = "StatementCurEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string StatementCurEmail
        {
            get { return _StatementCurEmail; }
            set { _StatementCurEmail = value; NotifyPropertyChanged("StatementCurEmail"); }
        }

        /// <summary>
        /// Captioned with the "Collection" key rather than the "CollectionLetter" key used by the
        /// collection report caption.
        /// </summary>
        [Display(Name = "CollectionEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string CollectionEmail
        {
            get { return _CollectionEmail; }
            set { _CollectionEmail = value; NotifyPropertyChanged("CollectionEmail"); }
        }

        [Display(Name = "InterestNoteEmail", ResourceType = typeof(LayoutGroupClientText))]
        public string InterestNoteEmail
        {
            get { return _InterestNoteEmail; }
            set { _InterestNoteEmail = value; NotifyPropertyChanged("InterestNoteEmail"); }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by each setter in this class. Subscribers receive the property name that changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            // The null test lets setters run when no view is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Self-reference kept out of JSON output, as in the creditor model.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Looked up again through Global.CompanyRef on every read, using the inherited CompanyId.
        /// </summary>
        [Torlatec.ClientTools.DataModel.Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
