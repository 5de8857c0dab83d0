using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace Torlatec.ClientTools
{
    /// <summary>
    /// Localized text lists for the values that the client shows as text. The position of a text
    /// in a list is the stored value, so ToString(int) turns a stored value into its text and
    /// IndexOf(string) turns a text back into the value. A list is read from an enum (its names
    /// at the positions of their values) or from a list of label keys; each name is looked up in
    /// Localization. The lists are null until Localization.SetLocalizationStrings has run, and are
    /// rebuilt when the language changes. [AppEnum(EnumName = "X")] names the field X here.
    /// </summary>
    public class AppEnums
    {
        public static AppEnums AccountSide, AccrualInterval, AssignVoucher, AutoSettlement, BOMMoveType, BOMQtyType, BankAccountType, BankImportInto,
            CampaignStatus, CampaignType, CategoryType, CompanyDoc, CompanyDocLayout, CompanyPermissions, CompanyTasks, CompanyTypeType, ContactTitle,
            ContentTypes, ControlTypes, CostRecognitionType, Countries, CrudAction, Currencies, CustomTypeCodes, DCBalanceMethod, DCPostType, DateFormat,
            DateType, DebetCreditPref, DebtorCreditor, DebtorCreditorProspect, DebtorCreditorProspectContact, DebtorEmailType, DebtorPaymentStatus,
            DimActive, DocumentStatus, DutyCalculation, DutyShowOnInvoice, FAMTransCodes, FollowItemCreditor, FollowUpAction, GLAccountType,
            GLAccountTypes, GLDailyJournalPostedReference, GLJournalDate, GLTemplateType, GLTransRefType, GLVatCalculationMethod, GLVatTypes,
            GrossNetMethod, IntSize, InternalType, InvJournalMovementType, InvMovementType, InventCostModel, InvoicingMethod, ItemPriceCalcMethods,
            InvReservationType, ItemType, ItemUnit, Language, MandateStatus, MapType, MarginOrRevenue, Menus, Months, NoneBankDayAction, OrderType, Package, PartnerCat,
            PaymentCodeOption, PaymentGroupingType, PaymentMethod, PaymentMethodTypes, PaymentStatus, PayrollType, PctChargeType, ProductionRegister,
            ProjectPhase, RecurringMethod, RegistrationType, RevenueRecognitionType, SenderProvidor, SerieBatch, SettleValueType, SplitType,
            StorageRegister, StorageRegisterPurchage, SupportType, SystemAccounts, TableBaseType, TotalOrLine, TransLogActions, UseAlternative,
            VATCalcMethod, VATMOSSType, VATRateType, VatLedger, VatPeriod, VatZones, ViewBin, WarehouseType, Weekdays;

        /// <summary>
        /// Document type codes of __DCType; a nested type, so it is not one of the lists above.
        /// </summary>
        public enum DocumentType { PackNote = 9 }

        readonly string[] keys;

        /// <summary>
        /// The localized texts, indexed by value. A value that the enum leaves out has an empty
        /// text.
        /// </summary>
        public string[] Values;
        public int Count { get { return Values.Length; } }

        AppEnums(string[] keys, Language lan, bool translate = true)
        {
            this.keys = keys;
            Values = new string[keys.Length];
            for (int i = 0; i < keys.Length; i++)
                Values[i] = string.IsNullOrEmpty(keys[i]) ? string.Empty : translate ? Localization.lookup(keys[i], lan) : keys[i];
        }

        AppEnums(Type enumType, Language lan, bool translate = true) : this(EnumKeys(enumType), lan, translate) { }

        /// <summary>
        /// The names of an enum at the positions of their values. Negative values and values
        /// past 4095 (flag masks) have no position; of two names with one value the first stays.
        /// </summary>
        static string[] EnumKeys(Type enumType)
        {
            var names = Enum.GetNames(enumType);
            var list = new List<string>(names.Length);
            foreach (var name in names)
            {
                var val = Convert.ToInt64(Enum.Parse(enumType, name));
                if (val < 0 || val > 4095)
                    continue;
                while (list.Count <= val)
                    list.Add(null);
                if (list[(int)val] == null)
                    list[(int)val] = name;
            }
            return list.ToArray();
        }

        public string ToString(int value)
        {
            return value >= 0 && value < Values.Length ? Values[value] : null;
        }

        /// <summary>
        /// A flag shows as the text at position 1 when set, else at position 0.
        /// </summary>
        public string ToString(bool value)
        {
            return ToString(value ? 1 : 0);
        }

        public string ToString(Enum value)
        {
            return ToString(Convert.ToInt32(value));
        }

        /// <summary>
        /// The position of a text, compared without case; when no text matches, the position of
        /// the untranslated name. -1 when neither is found or the text is null.
        /// </summary>
        public int IndexOf(string value)
        {
            if (value == null)
                return -1;
            var idx = TryIndexOf(value);
            if (idx < 0)
            {
                for (int i = 0; i < keys.Length; i++)
                    if (string.Equals(keys[i], value, StringComparison.OrdinalIgnoreCase))
                        return i;
            }
            return idx;
        }

        /// <summary>
        /// The position of a localized text, compared without case, or -1.
        /// </summary>
        public int TryIndexOf(string value)
        {
            if (string.IsNullOrEmpty(value))
                return -1;
            for (int i = 0; i < Values.Length; i++)
                if (string.Equals(Values[i], value, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>
        /// Builds every list in the given language. Localization calls it once when it is set up
        /// (reload false) and again whenever the default language changes (reload true); both
        /// build the lists anew.
        /// </summary>
        public static void Init(bool reload, Language lan)
        {
            AccountSide = new AppEnums(new[] { "Account", "OffsetAccount" }, lan);
            AccrualInterval = new AppEnums(new[] { "None", "Month", "TwoMonths", "ThreeMonths", "FourMonths" }, lan);
            AssignVoucher = new AppEnums(new[] { "None", "OneVoucherForAll", "NewVoucherPerLine" }, lan);
            AutoSettlement = new AppEnums(new[] { "Off", "Instruction" }, lan);
            BOMMoveType = new AppEnums(typeof(BOMMoveType), lan);
            BOMQtyType = new AppEnums(typeof(BOMQtyType), lan);
            BankAccountType = new AppEnums(typeof(PaymentTypes), lan);
            BankImportInto = new AppEnums(new[] { "Journal", "BankReconciliation" }, lan);
            CampaignStatus = new AppEnums(typeof(CampaignStatus), lan);
            CampaignType = new AppEnums(typeof(CampaignType), lan);
            CategoryType = new AppEnums(typeof(CategoryType), lan);
            CompanyDoc = new AppEnums(typeof(CompanyDocumentUse), lan);
            CompanyDocLayout = CompanyDoc;
            CompanyPermissions = new AppEnums(typeof(CompanyPermissions), lan);
            CompanyTasks = new AppEnums(typeof(CompanyTasks), lan);
            CompanyTypeType = new AppEnums(typeof(CompanyTypeType), lan);
            ContactTitle = new AppEnums(typeof(ContactTitle), lan);
            ContentTypes = new AppEnums(typeof(ContentTypes), lan);
            ControlTypes = new AppEnums(new[] { "TextBox", "CheckBox", "ComboBox", "DateEditor", "Button" }, lan);
            CostRecognitionType = new AppEnums(typeof(CostRecognitionType), lan);
            // Country names stay untranslated here; UtilFunctions.CountryName translates them.
            Countries = new AppEnums(typeof(CountryCode), lan, false);
            CrudAction = new AppEnums(new[] { "Insert", "Update", "Delete" }, lan);
            Currencies = new AppEnums(typeof(Currencies), lan);
            CustomTypeCodes = new AppEnums(typeof(CustomTypeCode), lan);
            DCBalanceMethod = new AppEnums(new[] { "OpenItems", "Balance" }, lan);
            DCPostType = new AppEnums(typeof(DCPostType), lan);
            DateFormat = new AppEnums(typeof(Torlatec.Common.Utility.DateFormat), lan);
            DateType = new AppEnums(new[] { "Date", "DateTime" }, lan);
            DebetCreditPref = new AppEnums(typeof(DebitCreditPreference), lan);
            DebtorCreditor = new AppEnums(new[] { null, "Debtor", "Creditor" }, lan);
            DebtorCreditorProspect = new AppEnums(new[] { null, "Debtor", "Creditor", "Prospect" }, lan);
            DebtorCreditorProspectContact = new AppEnums(typeof(CrmCampaignMemberType), lan);
            DebtorEmailType = new AppEnums(typeof(DebtorEmailType), lan);
            DebtorPaymentStatus = new AppEnums(typeof(DebtorPaymentStatus), lan);
            DimActive = new AppEnums(typeof(DimActive), lan);
            DocumentStatus = new AppEnums(typeof(DCDocStatus), lan);
            DutyCalculation = new AppEnums(typeof(DutyCalculateType), lan);
            DutyShowOnInvoice = new AppEnums(typeof(DutyShowOnInvoice), lan);
            FAMTransCodes = new AppEnums(typeof(FAMTransCodes), lan);
            FollowItemCreditor = new AppEnums(new[] { "Item", "Creditor" }, lan);
            FollowUpAction = new AppEnums(typeof(FollowUpAction), lan);
            GLAccountType = new AppEnums(typeof(GLJournalAccountType), lan);
            GLAccountTypes = new AppEnums(typeof(GLAccountTypes), lan);
            GLDailyJournalPostedReference = new AppEnums(typeof(GLDailyJournalPostedReference), lan);
            GLJournalDate = new AppEnums(typeof(GLJournalDate), lan);
            GLTemplateType = new AppEnums(new[] { "Sum", "Expression" }, lan);
            GLTransRefType = new AppEnums(typeof(GLTransRefType), lan);
            GLVatCalculationMethod = new AppEnums(typeof(GLVatCalculationMethod), lan);
            GLVatTypes = new AppEnums(typeof(GLVatSaleBuy), lan);
            GrossNetMethod = new AppEnums(new[] { "Gross", "Net" }, lan);
            IntSize = new AppEnums(new[] { "Int", "Short", "Byte", "Long" }, lan);
            InternalType = new AppEnums(typeof(InternalType), lan);
            InvMovementType = new AppEnums(typeof(InvMovementType), lan);
            InvJournalMovementType = InvMovementType;
            InventCostModel = new AppEnums(typeof(CostType), lan);
            InvoicingMethod = new AppEnums(new[] { "None", "Fixed", "Consumption" }, lan);
            ItemPriceCalcMethods = new AppEnums(typeof(ItemPriceCalcMethods), lan);
            ItemType = new AppEnums(typeof(ItemType), lan);
            ItemUnit = new AppEnums(typeof(ItemUnit), lan);
            Language = new AppEnums(typeof(Language), lan);
            MandateStatus = new AppEnums(typeof(MandateStatus), lan);
            MapType = new AppEnums(typeof(MapTypeEnum), lan);
            MarginOrRevenue = new AppEnums(new[] { "Margin", "Revenue" }, lan);
            Menus = new AppEnums(new[] { "None", "GeneralLedger", "Debtor", "Creditor", "Inventory", "Project", "Crm", "Tools" }, lan);
            Months = new AppEnums(new[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" }, lan);
            NoneBankDayAction = new AppEnums(typeof(NoneBankDayAction), lan);
            OrderType = new AppEnums(typeof(OrderType), lan);
            InvReservationType = OrderType;
            Package = new AppEnums(typeof(SubscriptionPackage), lan);
            PartnerCat = new AppEnums(new[] { "None", "Reseller", "Accountant", "Distributor" }, lan);
            PaymentCodeOption = new AppEnums(new[] { "Automatic", "OCRScanning", "FIK", "PersonalCode" }, lan);
            PaymentGroupingType = new AppEnums(typeof(PaymentGroupingType), lan);
            PaymentMethod = BankAccountType;
            PaymentMethodTypes = new AppEnums(typeof(PaymentMethodTypes), lan);
            PaymentStatus = new AppEnums(typeof(PaymentStatusLevel), lan);
            PayrollType = new AppEnums(typeof(PayrollType), lan);
            PctChargeType = new AppEnums(typeof(PrCategoryChargeType), lan);
            ProjectPhase = new AppEnums(typeof(ProjectPhase), lan);
            RecurringMethod = new AppEnums(typeof(RecurringMethod), lan);
            RegistrationType = new AppEnums(typeof(RegistrationType), lan);
            RevenueRecognitionType = new AppEnums(typeof(RevenueRecognitionType), lan);
            SenderProvidor = new AppEnums(typeof(SenderProvidor), lan);
            SerieBatch = new AppEnums(new[] { "None", "SerialNumber", "BatchNumber" }, lan);
            SettleValueType = new AppEnums(typeof(SettleValueType), lan);
            SplitType = new AppEnums(new[] { "Split", "Accrual" }, lan);
            StorageRegister = new AppEnums(typeof(StorageRegister), lan);
            StorageRegisterPurchage = StorageRegister;
            ProductionRegister = StorageRegister;
            SupportType = new AppEnums(typeof(SupportType), lan);
            SystemAccounts = new AppEnums(typeof(SystemAccountTypes), lan);
            TableBaseType = new AppEnums(typeof(TableBaseType), lan);
            TotalOrLine = new AppEnums(new[] { "Total", "Line" }, lan);
            TransLogActions = new AppEnums(typeof(TransLogActions), lan);
            UseAlternative = new AppEnums(typeof(UseAlternativeItem), lan);
            VATCalcMethod = new AppEnums(new[] { "Calculate", "NoVATCalculation", "UseVATEntered" }, lan);
            VATMOSSType = new AppEnums(new[] { "None", "Goods", "Services" }, lan);
            VATRateType = new AppEnums(new[] { "Standard", "Reduced", "Zero" }, lan);
            VatLedger = new AppEnums(typeof(VatOptions), lan);
            VatPeriod = new AppEnums(new[] { "Month", "Quarter", "HalfYear", "Year" }, lan);
            VatZones = new AppEnums(typeof(VatZones), lan);
            ViewBin = new AppEnums(new[] { "Inbox", "Journal", "Archive", "Bin" }, lan);
            WarehouseType = new AppEnums(typeof(WarehouseType), lan);
            Weekdays = new AppEnums(new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" }, lan);
        }
    }
}
