using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    // Client views of the tables listed in Global._Tables that have no screen of their own here.
    // Each is the table itself with the members its users call.

    public class CreditorClient : Creditor
    {
        /// <summary>
        /// Invoice lines handed to a purchase report; null until a report sets them.
        /// </summary>
        public IEnumerable<InvTransInvoice> InventoryTransInvoice { get; set; }
    }

    public class DebtorPaymentMandateClient : DebtorPaymentMandate, INotifyPropertyChanged
    {
        /// <summary>
        /// The id the bank knows the mandate by (the debtor account when the payment format
        /// uses it as mandate id).
        /// </summary>
        public string MandateId { get { return _AltMandateId; } set { _AltMandateId = value; NotifyPropertyChanged("MandateId"); } }
        public string AgreementId { get { return _AgreementId; } set { _AgreementId = value; NotifyPropertyChanged("AgreementId"); } }
        public DateTime ActivationDate { get { return _ActivationDate; } set { _ActivationDate = value; NotifyPropertyChanged("ActivationDate"); } }
        public DateTime CancellationDate { get { return _CancellationDate; } set { _CancellationDate = value; NotifyPropertyChanged("CancellationDate"); } }
        public DirectDebitScheme DirectDebitScheme { get { return _Scheme; } set { _Scheme = value; NotifyPropertyChanged("DirectDebitScheme"); } }
        /// <summary>
        /// The status as its text in AppEnums.MandateStatus; null is ignored.
        /// </summary>
        public string MandateStatus
        {
            get { return AppEnums.MandateStatus.ToString((int)_Status); }
            set { if (value == null) return; _Status = (Torlatec.DataModel.MandateStatus)AppEnums.MandateStatus.IndexOf(value); NotifyPropertyChanged("MandateStatus"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class DebtorPaymentFileClient : DebtorPaymentFile
    {
        /// <summary>
        /// The status as its text in AppEnums.DebtorPaymentStatus; null is ignored.
        /// </summary>
        public string Status
        {
            get { return AppEnums.DebtorPaymentStatus.ToString((int)_Status); }
            set { if (value == null) return; _Status = (DebtorPaymentStatus)AppEnums.DebtorPaymentStatus.IndexOf(value); }
        }
    }

    public class InvLocationClient : InvLocation
    {
        /// <summary>
        /// The location of a warehouse from the company's location cache; null when either key is
        /// empty, no cache is loaded or the location is not in it.
        /// </summary>
        public static InvLocationClient Lookup(int CompanyId, string Warehouse, string Location)
        {
            if (string.IsNullOrEmpty(Warehouse) || string.IsNullOrEmpty(Location) || ClientHelper.dlgGetCache == null)
                return null;
            var cache = ClientHelper.dlgGetCache(CompanyId, typeof(InvLocation));
            if (cache == null)
                return null;
            foreach (var rec in cache.GetRecords)
            {
                var loc = rec as InvLocationClient;
                if (loc != null && loc._Warehouse == Warehouse && loc._Location == Location)
                    return loc;
            }
            return null;
        }
    }

    public class InvVariantDetailClient : InvVariantDetail, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A document attached to a row.
    /// </summary>
    public class UserDocsClient : TableAddOnData
    {
        public string Text { get { return _Text; } set { _Text = value; } }
    }

    /// <summary>
    /// A note attached to a row.
    /// </summary>
    public class UserNotesClient : Note { }

    public class ProjectJournalClient : PrJournal { }

    public class ProjectJournalLineClient : PrJournalLine
    {
        public double CostPrice { get { return _CostPrice; } set { _CostPrice = value; } }
        public double SalesPrice { get { return _SalesPrice; } set { _SalesPrice = value; } }
        public string Dimension1 { get { return _Dim1; } set { _Dim1 = value; } }
        public string Dimension2 { get { return _Dim2; } set { _Dim2 = value; } }
        public string Dimension3 { get { return _Dim3; } set { _Dim3 = value; } }
        public string Dimension4 { get { return _Dim4; } set { _Dim4 = value; } }
        public string Dimension5 { get { return _Dim5; } set { _Dim5 = value; } }
    }

    /// <summary>
    /// Asset transactions are ledger transactions that carry an asset.
    /// </summary>
    public class FAMTransClient : GLTransClient { }

    public class InvStandardVariantClient : InvStandardVariant { }
    public class InvStandardVariantCombiClient : InvStandardVariantCombi { }
    public class InvSerieBatchClient : InvSerieBatch { }
    public class InvSerieBatchStorageClient : InvSerieBatchStorage { }
    public class InvPriceListLineClient : InvPriceListLine { }
    public class InvVariantCombiClient : InvVariantCombi { }
    public class InvGroupClient : InvGroup { }
    public class InvJournalPostedClient : InvJournalPosted { }
    public class InvJournalLineClient : InvJournalLine { }
    public class CrmProspectClient : CrmProspect { }
    public class FamClient : FAM { }
    public class FAMGroupClient : FAMGroup { }
    public class DebtorGroupClient : DebtorGroup { }
    public class DebtorProjTaskGroupClient : DebtorProjTaskGroup { }
    public class EmployeePriceClient : EmployeePrice { }
    public class IndustryCodeClient : IndustryCode { }
    public class GLClosingSheetClient : GLClosingSheet { }
    public class GLClosingSheetLineClient : GLClosingSheetLine { }
    public class NumberSerieClient : NumberSerie { }
    public class ProjectGroupClient : ProjectGroup { }
    public class ExchangeRateClient : ExchangeRate { }
    public class ExchangeRateCompanyClient : ExchangeRateCompany { }
    public class UserClient : User { }
    public class UserProfileUserClient : UserProfileUser { }
    public class UserPluginClient : UserPlugin { }
    public class CreditorOrderCostClient : CreditorOrderCost { }
    public class CreditorOrderCostLineClient : CreditorOrderCostLine { }
    public class CreditorPriceClient : CreditorPrice { }
    public class CompanyFinanceYearClient : CompanyFinanceYear
    {
        public DateTime FromDate { get { return _FromDate; } }
        public DateTime ToDate { get { return _ToDate; } }
    }
    public class CompanyDocumentLayoutClient : CompanyDocumentLayout { }
    public class CompanySettingsClient : CompanySettings { }
    public class CompanySMTPClient : CompanySMTP { }
    public class TableValueClient : TableValue { }
}
