/*
 * Keeps the registry of client table types and the lookups built from it. InitTypes instantiates
 * each entry in _Tables once to build two maps: base entity type to client type for id-keyed
 * tables, and class id to base entity type. It must run before any method that reads those maps.
 * GetTables and the user-table helpers merge the fixed list with per-company types that carry
 * user-defined fields. ClassId2BaseType with a company also resolves user tables through an offset
 * id. The name-based helpers find types by namespace prefix or by matching the tail of a full type
 * name.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common.User;
using Torlatec.Common;
using System.Windows;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools;
using Torlatec.API.Service;
using Torlatec.Common.Utility;
using System.Linq;

namespace Torlatec.ClientTools.DataModel
{
    public static class Global
    {
        /// <summary>
        /// Maps base entity types to their client types. It stays null until InitTypes runs, which
        /// also makes it the marker of whether initialization has happened.
        /// </summary>
        static Dictionary<Type, Type> ClientRefTypes;
        /// <summary>
        /// Maps class ids to base entity types. InitTypes creates it and keeps the first type seen
        /// for each class id.
        /// </summary>
        static Dictionary<int, Type> _TableId2Type;

        public static CompanyClient CompanyRef(int CompanyId)
        {
            // The as cast yields null when the returned company is not a CompanyClient.
            return Company.Get(CompanyId) as CompanyClient;
        }

        public static Type GetType(string Name)
        {
            return Type.GetType(Name);
        }

        public static List<Type> GetTables(Company Comp)
        {
            return GetTables(Comp, false);
        }

        public static List<Type> GetTables(Company Comp, bool OnlyATableOnce)
        {
            // Starts at the list length plus ten. A table with a user-field type adds two entries
            // when OnlyATableOnce is false, so the list may still grow.
            int cnt = _Tables.Length;
            var ret = new List<Type>(cnt + 10);
            for (int i = 0; i < cnt; i++)
            {
                var tbl = _Tables[i];
                if (tbl != null)
                {
                    // With OnlyATableOnce false, every base table is listed, followed by its
                    // user-field type if the company has one. With true, the user-field type
                    // replaces the base table. For a table T with user type U, false gives T then
                    // U, and true gives U alone.
                    if (!OnlyATableOnce)
                        ret.Add(tbl);
                    var tblType = GetTableWithUserFields(Comp, tbl, false);
                    if (tblType != null)
                        ret.Add(tblType);
                    else if (OnlyATableOnce)
                        ret.Add(tbl);
                }
            }
            return ret;
        }

        public static Type GetTableWithUserFields(Company Comp, Type ClientTable, bool force)
        {
            // The company supplies the type extended with user fields. When it has none, force
            // decides between null and the plain client table.
            Type objType = Comp.GetUserType(ClientTable);
            if (objType == null)
            {
                if (force == false)
                    return null;

                objType = ClientTable;
            }
            return objType;
        }

        public static Type GetTableWithUserFields(Company Comp, Type ClientTable, out TorlatecBaseEntity BaseType)
        {
            // This overload also reports the base entity through BaseType and passes the localized
            // "Name" text to TableUserTypes.
            return TableUserTypes.GetTableWithUserFields(Comp, ClientTable, out BaseType, Localization.lookup("Name"));
        }

        static public List<Type> GetUserTables(Company Comp)
        {
            // A null UserTables list yields an empty list, and entries whose UserType is null are
            // left out.
            var uTables = Comp.UserTables;
            if (uTables != null)
            {
                var userTables = new List<Type>(uTables.Count);
                foreach (var tbl in uTables)
                {
                    Type t = tbl.UserType;
                    if (t != null)
                        userTables.Add(t);
                }
                return userTables;
            }
            else
                return new List<Type>();
        }

        static public Type GetUserTable(Company Comp, TableHeader tbl)
        {
            return TableUserTypes.GetUserTable(Comp, tbl, Localization.lookup("Name"));
        }

        static public Type GetClientTableType(string Name)
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and the core library, so the class must be found there.
            return Type.GetType("Torlatec.ClientTools.DataModel." + Name);
        }
        static public Type GetTableType(string Name)
        {
            // Same lookup, prefixed with Torlatec.DataModel instead of the client namespace.
            return Type.GetType("Torlatec.DataModel." + Name);
        }

        /// <summary>
        /// Order matters here. GetTables returns tables in this order, and in InitTypes the first
        /// entry with a given class id wins the _TableId2Type slot.
        /// </summary>
        public static Type[] _Tables = new Type[] {
            typeof(UserClient),
            typeof(UserLabelClient),
            typeof(UserProfileClient),
            typeof(UserProfileUserClient),
            typeof(UserProfileControlClient),
            typeof(CompanyClient),
            typeof(DistributorClient),
            typeof(ResellerClient),
            typeof(AccountantClient),
            typeof(UserDocsClient),
            typeof(UserNotesClient),
            typeof(NoteGroupClient),
            typeof(VouchersClient),
            typeof(DocumentFolderClient),
            typeof(AttachmentGroupClient),
            typeof(ContactClient),
            typeof(CreditorClient),
            typeof(DebtorClient),
            typeof(DebtorLayoutGroupClient),
            typeof(DebtorGroupClient),
            typeof(CreditorGroupClient),
            typeof(CreditorInvoiceClient),
            typeof(CreditorDeliveryNoteClient),
            typeof(CreditorLayoutGroupClient),
            typeof(DebtorInvoiceClient),
            typeof(DebtorDeliveryNoteClient),
            typeof(CreditorOrderClient),
            typeof(CreditorOrderGroupClient),

            typeof(DebtorOfferClient),
            typeof(DebtorOrderClient),
            typeof(DebtorOrderGroupClient),

            typeof(CreditorOrderLineClient),
            typeof(DebtorOfferLineClient),
            typeof(DebtorOrderLineClient),

            typeof(CreditorTransClient),
            typeof(DebtorTransClient),
            typeof(CreditorTransOpenClient),
            typeof(DebtorTransOpenClient),
            typeof(ShipmentTypeClient),
            typeof(DeliveryTermClient),
            typeof(PaymentTermClient),
            typeof(BankImportFormatClient),
            typeof(CreditorPaymentFormatClient),
            typeof(DebtorPaymentFormatClient),
            typeof(CreditorOrderCostClient),
            typeof(CreditorOrderCostLineClient),
            typeof(DCGroupPostingClient),
            typeof(DebtorPaymentMandateClient),
            typeof(DCPreviousAddressClient),
            typeof(DebtorProjTaskGroupClient),
            typeof(CrmFollowUpClient),
            typeof(CrmFollowUpGroupClient),
            typeof(CrmProductClient),
            typeof(CrmInterestClient),
            typeof(CrmProspectClient),
            typeof(CrmGroupClient),
            typeof(CrmCampaignClient),
            typeof(CrmCampaignGroupClient),
            typeof(CrmCampaignMemberClient),
            typeof(GLAccountClient),
            typeof(GLTransClient),
            typeof(GLTransSumClient),
            typeof(GLTransDCSumClient),
            typeof(GLTransLogClient),
            typeof(GLClosingSheetClient),
            typeof(GLClosingSheetLineClient),
            typeof(GLBudgetClient),
            typeof(GLBudgetBudgetClient),
            typeof(GLBudgetLineClient),
            typeof(GLDailyJournalClient),
            typeof(GLDailyJournalLineClient),
            typeof(GLDailyJournalPostedClient),
            typeof(GLOffsetAccountTemplateClient),
            typeof(GLOffsetAccountLineClient),
            typeof(GLTransTypeClient),
            typeof(GLReportLineClient),
            typeof(GLReportTemplateClient),
            typeof(GLSplitLineClient),
            typeof(GLSplitAccountClient),
            typeof(GLSplitTemplateClient),
            typeof(GLVatClient),
            typeof(GLDimType1Client),
            typeof(GLDimType2Client),
            typeof(GLDimType3Client),
            typeof(GLDimType4Client),
            typeof(GLDimType5Client),
            typeof(GLStandardCharOfAccountClient),
            typeof(CompanyFinanceYearClient),
            typeof(FamClient),
            typeof(FAMGroupClient),
            typeof(FAMTransClient),
            typeof(FAMTransSumClient),
            typeof(BankStatementClient),
            typeof(BankStatementLineClient),
            typeof(InvGroupClient),
            typeof(InvItemClient),
            typeof(InvTransClient),
            typeof(DebtorInvoiceLines),
            typeof(CreditorInvoiceLines),
            typeof(InvTransProject),
            typeof(InvJournalClient),
            typeof(InvJournalPostedClient),
            typeof(InvJournalLineClient),
            typeof(InvBOMClient),
            typeof(InvVariant1Client),
            typeof(InvVariant2Client),
            typeof(InvVariant3Client),
            typeof(InvVariant4Client),
            typeof(InvVariant5Client),
            typeof(InvVariantCombiClient),
            typeof(InvStandardVariantClient),
            typeof(InvStandardVariantCombiClient),
            typeof(InvVariantDetailClient),
            typeof(InvWarehouseClient),
            typeof(InvLocationClient),
            typeof(InvItemNameGroupClient),
            typeof(InvItemTextClient),
            typeof(InvUnitGroupClient),
            typeof(InvUnitGroupLineClient),
            typeof(InvDiscountGroupClient),
            typeof(InvDutyGroupClient),
            typeof(InvDutyGroupLineClient),
            typeof(InvBrandGroupClient),
            typeof(InvCategoryGroupClient),
            typeof(InvPurchaseAccountClient),
            typeof(DebtorPriceListClient),
            typeof(CreditorPriceListClient),
            typeof(InvPriceListLineClient),
            typeof(InvSerieBatchClient),
            typeof(InvSerieBatchStorageClient),
            typeof(InvItemStorageClient),
            typeof(ProductionOrderClient),
            typeof(ProductionOrderLineClient),
            typeof(ProductionPostedClient),
            typeof(ProductionPostedTransClient),
            typeof(ProductionOrderGroupClient),
            typeof(EmployeeInvSales),
            typeof(EmployeeDebSales),
            typeof(EUInvStat),
            typeof(InvSumDate),
            typeof(InvSumClient),
            typeof(InvStockStatus),
            typeof(ProjectClient),
            typeof(ProjectCategoryClient),
            typeof(ProjectBudgetClient),
            typeof(ProjectBudgetLineClient),
            typeof(ProjectBudgetGroupClient),
            typeof(ProjectCategoryChargeClient),
            typeof(ProjectEmployeeClient),
            typeof(ProjectTransClient),
            typeof(ProjectGroupClient),
            typeof(ProjectJournalClient),
            typeof(ProjectJournalLineClient),
            typeof(ProjectJournalPostedClient),
            typeof(ProjectOnAccountInvoiceLineClient),
            typeof(ProjectTaskClient),
            typeof(PrWorkSpaceClient),
            typeof(WorkInstallationClient),
            typeof(WorkInstallationGroupClient),
            typeof(TMEmpCalendarClient),
            typeof(TMEmpCalendarLineClient),
            typeof(TMEmpCalendarSetupClient),
            typeof(TMApprovalSetupClient),
            typeof(TMJournalLineClient),
            typeof(ProjectInvoiceProposalClient),
            typeof(ProjectInvoiceProposalLineClient),
            typeof(ProjectOrderClient),
            typeof(ProjectBudgetCategorySumClient),
            typeof(ProjectBudgetCategoryTypeSumClient),
            typeof(ProjectTransCategorySumClient),
            typeof(ProjectTransCategoryTypeSumClient),
            typeof(PrCategoryClient),
            typeof(PrTypeClient),
            typeof(PrStandardClient),
            typeof(PrStandardCategoryClient),
            typeof(PrStandardCategoryChargeClient),
            typeof(EmployeeClient),
            typeof(EmployeeCommissionClient),
            typeof(EmployeePriceClient),
            typeof(EmployeeGroupClient),
            typeof(EmployeeJournalLineClient),
            typeof(EmpPayrollCategoryClient),
            typeof(EmpPayrollCategoryEmployeeClient),
            typeof(CreditorPriceClient),
            typeof(CompanyDocumentLayoutClient),
            typeof(CompanyDocumentClient),
            typeof(CompanySettingsClient),
            typeof(CompanySMTPClient),
            typeof(CompanyUserAccessClient),
            typeof(ExchangeRateClient),
            typeof(NumberSerieClient),
            typeof(PartnerInvoiceClient),
            typeof(SubscriptionClient),
            typeof(SubscriptionInvoiceClient),
            typeof(SubscriptionInvoiceLineClient),
            typeof(SubscriptionChargeClient),
            typeof(SubscriptionPricelistClient),
            typeof(SubscriptionPricelistLineClient),
            typeof(ExchangeRateClient),
            typeof(ExchangeRateCompanyClient),
            typeof(TableValueClient),
            typeof(TablePropertyClient),
            typeof(UserLoginHistoryClient),
            typeof(AppIndentClient),
            typeof(UserPluginClient),
        };

        /// <summary>
        /// Refers to the same array as _Tables. Static initializers run in declaration order, so
        /// this line must stay below _Tables or it would capture null.
        /// </summary>
        static public Type[] Tables = _Tables;

        /// <summary>
        /// InitTypes must have run first, because ClientRefTypes is null before that. Both methods
        /// enumerate the live dictionary.
        /// </summary>
        public static IEnumerable<Type> GetStandardRefTables() { return ClientRefTypes.Keys; }
        public static IEnumerable<Type> GetStandardUserRefTables() { return ClientRefTypes.Values; }

        /// <summary>
        /// An extension method on Type that gives the client type registered for a base entity
        /// type, or null when none was registered.
        /// </summary>
        static public Type BaseType2ClientRefType(this Type baseType)
        {
            Type result;
            if (ClientRefTypes.TryGetValue(baseType, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Matches Name against the tail of each full type name. The match must begin at the start
        /// of the name or right after a '.'. Example: "DebtorClient" matches
        /// "Torlatec.ClientTools.DataModel.DebtorClient" but not a type ending in "XDebtorClient".
        /// Returns the first match in enumeration order, or null.
        /// </summary>
        static public Type GetClientTableType(string Name, IEnumerable<Type> types)
        {
            foreach (var t in types)
            {
                // n walks Name backwards while i walks the full type name backwards, comparing one
                // character at a time from the end.
                int n = Name.Length - 1;
                var s = t.ToString();
                int i = s.Length;
                while (--i >= 0)
                {
                    // A mismatch ends the check for this type and moves on to the next one.
                    if (s[i] != Name[n])
                        break;
                    n--;
                    // Example: for Name "Client" against "Ns.DebtorClient", n runs out with i on
                    // 'C'. The preceding 'r' is not a dot, so this type is rejected and the loop
                    // continues.
                    if (n < 0)
                    {
                        if (i == 0 || (i > 0 && s[i - 1] == '.'))
                            return t;
                        break;
                    }
                }
            }
            return null;
        }

        public static Type ClassId2BaseType(int TableId)
        {
            Type result;
            // Requires InitTypes to have run. Only ids from the fixed list and the extra ids added
            // in InitTypes are known; any other id gives null.
            if (_TableId2Type.TryGetValue(TableId, out result))
                return result;

            return null;
        }

        public static Type ClassId2BaseType(int CompanyId, int TableId)
        {
            Type result;
            // Ids from 65536 up name company user tables. The offset is removed and the rest is
            // matched against each user table's RowId, so 65539 finds the user table with RowId 3.
            // Lower ids go to the fixed map.
            if (TableId >= 65536)
            {
                // A missing company, a null user table list or no matching RowId all give null.
                var comp = Company.Get(CompanyId);
                if (comp != null)
                {
                    var UserTables = comp.UserTables;
                    TableId -= 65536;
                    if (UserTables != null)
                    {
                        int c = UserTables.Count;
                        for (int i = 0; i < c; i++)
                        {
                            if (UserTables[i].RowId == TableId)
                                return (UserTables[i].UserType);
                        }
                    }
                }
            }
            else if (_TableId2Type.TryGetValue(TableId, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Builds both maps once; later calls return at once because ClientRefTypes is set. Each
        /// listed type needs a public parameterless constructor for Activator.CreateInstance, and
        /// types that are not TorlatecBaseEntity are skipped.
        /// </summary>
        static public void InitTypes()
        {
            if (ClientRefTypes != null)
                return;

            Type[] tables = Tables;
            int len = tables.Length;
            // Initial capacities are sizing hints only. The ref map gets half the list length, so
            // 200 types give 100. The class-id map gets the list length plus five, and it also
            // takes the fixed entries added after the loop.
            ClientRefTypes = new Dictionary<Type, Type>(len >> 1);

            _TableId2Type = new Dictionary<int, Type>(len + 5);
            for (int i = 0; i < len; i++)
            {
                var type = tables[i];
                var tbl = Activator.CreateInstance(type) as TorlatecBaseEntity;
                if (tbl != null)
                {
                    // Only entities implementing IdKey get a client-ref entry, keyed by their base
                    // entity type. Dictionary.Add throws if two such types share a base type.
                    if (tbl is IdKey)
                    {
                        var baseType = tbl.BaseEntityType();
                        ClientRefTypes.Add(baseType, type);
                    }

                    var classId = tbl.ClassId();
                    // Several client types can share a class id; the first one in list order keeps
                    // the entry.
                    if (!_TableId2Type.ContainsKey(classId))
                        _TableId2Type.Add(classId, tbl.BaseEntityType());
                }
            }
            // These ids are added with Add after the loop. None of them may already have been
            // produced by a listed type, or Add throws ArgumentException.
            _TableId2Type.Add(70, typeof(Torlatec.DataModel.UserLayout));
            _TableId2Type.Add(64, typeof(Torlatec.DataModel.TableChangeLog));
            _TableId2Type.Add(101, typeof(Torlatec.DataModel.UserReport));
            _TableId2Type.Add(61, typeof(Torlatec.DataModel.TableData));
            _TableId2Type.Add(400, typeof(Torlatec.DataModel.TableTrans));
            _TableId2Type.Add(63, typeof(Torlatec.DataModel.TableField));
        }
    }
}
