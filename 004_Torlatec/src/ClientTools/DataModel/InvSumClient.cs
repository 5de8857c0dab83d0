using System;
using System.Collections.Generic;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
#if !SILVERLIGHT
using Newtonsoft.Json;
#endif
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.Util;
using System.Collections;


namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Inv and DB sorted
    /// </summary>
    public class InvSumInvDbCmp : IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (InvSumClient)_x;
            var y = (InvSumClient)_y;
            int res = string.Compare(x._Item, y._Item);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant1, y._Variant1);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant2, y._Variant2);
            if (res != 0)
                return res;
            res = string.Compare(x._Account, y._Account);
            if (res != 0)
                return res;
            return DateTime.Compare(x._Date, y._Date);
        }
    }

    /// <summary>
    /// DB and Inv sorted
    /// </summary>
    public class InvSumDbInvCmp : IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (InvSumClient)_x;
            var y = (InvSumClient)_y;
            int res = string.Compare(x._Account, y._Account);
            if (res != 0)
                return res;
            res = string.Compare(x._Item, y._Item);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant1, y._Variant1);
            if (res != 0)
                return res;
            return string.Compare(x._Variant2, y._Variant2);
        }
    }

    [ClientTable(LabelKey = "ItemAccountStat", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class InvSumClient : InvSum
    {
        private InvItem _itemRec;
        private DCAccount _dcRec;
        private GLVat _vatRec;
        public string _invGroup, _debGroup;


        private InvItem itemRec { get { return _itemRec ?? (_itemRec = ClientHelper.GetRefClient<InvItem>(_CompanyId, typeof(InvItem), _Item)); } }
        private DCAccount dcRec { get { return _dcRec ?? (_dcRec = ClientHelper.GetRef(_CompanyId, _DCType != 2 ? typeof(Debtor) : typeof(Creditor), _Account) as DCAccount); } }
        private GLVat vatRec { get { return _vatRec ?? (_vatRec = ClientHelper.GetRef(_CompanyId, typeof(GLVat), _Vat) as GLVat); } }

        // Item
        [Display(Name = "ItemNumber", ResourceType = typeof(InvSumsText)), Key, ForeignKey(ForeignKeyTable = typeof(InvItem))]
        public string Item { get { return _Item; } }

        [Display(Name = "ItemName", ResourceType = typeof(InvSumsText))]
        public string ItemName { get { var iv = itemRec; return iv == null ? null : iv._Name; } }

        [Display(Name = "ItemGroup", ResourceType = typeof(InvSumsText)), Key]
        public string ItemGroup { get { if (_invGroup != null) return _invGroup; var iv = itemRec; return iv == null ? null : iv._Group; } }

        [Display(Name = "ItemType", ResourceType = typeof(InventoryText)), Key, AppEnum(EnumName = "ItemType")]
        public string ItemType { get { if (_Item != null) { var itemRec = this.itemRec; if (itemRec != null) return AppEnums.ItemType.ToString(itemRec._ItemType); } return AppEnums.ItemType.ToString(_ItemType); } }
        [Display(Name = "Unit", ResourceType = typeof(InventoryText)), AppEnum(EnumName = "ItemUnit")]
        public string Unit { get { var it = itemRec; if (it == null) return null; return AppEnums.ItemUnit.ToString((int)it._Unit); } }

        // Dates
        [Display(Name = "Date", ResourceType = typeof(InvSumsText)), Key]
        public DateTime Date { get { return _Date; } }


        // other dims
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText)), ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        public string Variant1 { get { return _Variant1; } }

        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText)), ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
        public string Variant2 { get { return _Variant2; } }

        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText)), ForeignKey(ForeignKeyTable = typeof(InvVariant3)), Key]
        public string Variant3 { get { return _Variant3; } }

        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText)), ForeignKey(ForeignKeyTable = typeof(InvVariant4)), Key]
        public string Variant4 { get { return _Variant4; } }

        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText)), ForeignKey(ForeignKeyTable = typeof(InvVariant5)), Key]
        public string Variant5 { get { return _Variant5; } }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string Variant
        {
            get
            {
                if (_Variant5 != null)
                    return StringBuilderReuse.Create(_Variant1).Append(';').Append(_Variant2).Append(';').Append(_Variant3).Append(';').Append(_Variant4).Append(';').Append(_Variant5).ToStringAndRelease();
                if (_Variant4 != null)
                    return StringBuilderReuse.Create(_Variant1).Append(';').Append(_Variant2).Append(';').Append(_Variant3).Append(';').Append(_Variant4).ToStringAndRelease();
                if (_Variant3 != null)
                    return StringBuilderReuse.Create(_Variant1).Append(';').Append(_Variant2).Append(';').Append(_Variant3).ToStringAndRelease();
                if (_Variant2 != null)
                    return _Variant1 + ";" + _Variant2;
                return _Variant1;
            }
        }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string VariantName
        {
            get
            {
                if (Variant5Name != null)
                    return StringBuilderReuse.Create(Variant1Name).Append(';').Append(Variant2Name).Append(';').Append(Variant3Name).Append(';').Append(Variant4Name).Append(';').Append(Variant5Name).ToStringAndRelease();
                if (Variant4Name != null)
                    return StringBuilderReuse.Create(Variant1Name).Append(';').Append(Variant2Name).Append(';').Append(Variant3Name).Append(';').Append(Variant4Name).ToStringAndRelease();
                if (Variant3Name != null)
                    return StringBuilderReuse.Create(Variant1Name).Append(';').Append(Variant2Name).Append(';').Append(Variant3Name).ToStringAndRelease();
                if (Variant2Name != null)
                    return Variant1Name + ";" + Variant2Name;
                return Variant1Name;
            }
        }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string Variant1Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant1), _Variant1); } }

        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string Variant2Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant2), _Variant2); } }

        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string Variant3Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant3), _Variant3); } }

        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string Variant4Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant4), _Variant4); } }

        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText)), Torlatec.Common.NoSQL]
        public string Variant5Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant5), _Variant5); } }

        // DB
        [Display(Name = "Account", ResourceType = typeof(InvTransText)), ForeignKey(ForeignKeyTable = typeof(Debtor)), Key]
        public string Account { get { return _Account; } }

        [Display(Name = "AccountName", ResourceType = typeof(InvTransText))]
        public string AccountName { get { var dc = dcRec; return dc == null ? null : dc._Name; } }

        [Display(Name = "Group", ResourceType = typeof(InvSumsText)), Key]
        public string Group { get { if (_debGroup != null) return _debGroup; var dc = dcRec; return dc == null ? null : dc._Group; } }

        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText)), Torlatec.Common.NoSQL]
        public string CompanyRegNo { get { var dc = dcRec; return dc == null ? null : dc._LegalIdent; } }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country { get { var dc = dcRec; return dc != null ? dcRec._Country : default(CountryCode); } }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName { get { return UtilFunctions.CountryName(Country); } }

        [Display(Name = "VatZone", ResourceType = typeof(DCAccountText)), AppEnum(EnumName = "VatZones")]
        public string VatZone { get { DCAccount dc = dcRec; return dc != null ? AppEnums.VatZones.ToString((int)dc._VatZone) : null; } }

        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalText)), Key, ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat { get { return _Vat; } }

        [Display(Name = "VatName", ResourceType = typeof(InvSumsText))]
        public string VatName { get { var vat = vatRec; return vat == null ? null : vat._Name; } }

        [Display(Name = "VatOperation", ResourceType = typeof(GLDailyJournalText)), Key, ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string VatOperation { get { var vat = vatRec; return vat == null ? null : vat._TypeSales ?? vat._TypeBuy; } }

        [Display(Name = "VatOperationName", ResourceType = typeof(GLVatText)), Torlatec.Common.NoSQL]
        public string VatOperationName { get { return ClientHelper.GetName(_CompanyId, typeof(GLVatType), VatOperation); } }

        // Amounts
        [Display(Name = "Qty", ResourceType = typeof(InvSumsText))]
        public double Qty { get { return _Qty; } }

        [Display(Name = "CostValue", ResourceType = typeof(InvSumsText)), Torlatec.Common.NoSQL]
        public double CostValue { get { return _Cost; } }

        [Display(Name = "SalesValue", ResourceType = typeof(InvSumsText)), Torlatec.Common.NoSQL]
        public double SalesValue { get { return _Sales; } }

        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText)), Torlatec.Common.NoSQL]
        public double Margin { get { return _Sales - _Cost; } }

        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText)), Torlatec.Common.NoSQL]
        public double MarginRatio
        {
            get
            {
                if (_Sales == 0d)
                    return 0d;
                return Math.Round((_Sales - _Cost) * 100 / _Sales, 2);
            }
        }

        public int Decimals { get { if (_Item != null) { var it = itemRec; if (it != null) return it._Decimals; } return 2; } }

        [ReportingAttribute]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(InvItem), _Item); } }

        [ReportingAttribute]
        public GLVatClient VatRef { get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat); } }

        [ReportingAttribute]
        public DebtorClient Debtor { get { return _DCType == 1 ? ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Torlatec.DataModel.Debtor), _Account) : null; } }

        [ReportingAttribute]
        public CreditorClient Creditor { get { return _DCType == 2 ? ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Torlatec.DataModel.Creditor), _Account) : null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return null; } }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [ReportingAttribute]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public override bool Equals(object obj)
        {
            var ism = obj as InvSumClient;
            if (ism != null)
                return ((_invGroup == ism._invGroup) && (_debGroup == ism._debGroup) && base.Equals(obj));
            return (object)this == (object)ism;
        }

        public override int GetHashCode()
        {
            return Torlatec.Common.Utility.Util.GetHashCode(_invGroup) * Torlatec.Common.Utility.Util.GetHashCode(_debGroup) * base.GetHashCode();
        }
    }

    public class InvTransText
    {
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }

        public static string AccountName { get { return Torlatec.ClientTools.Localization.lookup("AccountName"); } }

        public static string ItemName { get { return Torlatec.ClientTools.Localization.lookup("ItemName"); } }

        public static string MovementType { get { return Torlatec.ClientTools.Localization.lookup("MovementType"); } }

        public static string LineNumber { get { return Torlatec.ClientTools.Localization.lookup("LineNumber"); } }

        public static string LineNo { get { return Torlatec.ClientTools.Localization.lookup("LineNo"); } }

        public static string InvoiceQty { get { return Torlatec.ClientTools.Localization.lookup("Invoice") + " " + Torlatec.ClientTools.Localization.lookup("Qty"); } }

        public static string DB { get { return Torlatec.ClientTools.Localization.lookup("DB"); } }

        public static string InvoiceTotal { get { return Torlatec.ClientTools.Localization.lookup("Invoice") + " " + Torlatec.ClientTools.Localization.lookup("Total"); } }

        public static string CostPrice { get { return Localization.lookup("CostPrice"); } }

        public static string SalesPrice { get { return Localization.lookup("SalesPrice"); } }

        public static string InvoicePrice { get { return Torlatec.ClientTools.Localization.lookup("Invoice") + " " + Torlatec.ClientTools.Localization.lookup("SalesPrice"); } }

        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }

        public static string SalesPriceCur { get { return Torlatec.ClientTools.Localization.lookup("SalesPrice") + " " + Localization.lookup("Currency"); } }

        public static string TotalCur { get { return Torlatec.ClientTools.Localization.lookup("AmountCur"); } }

        public static string DiscountCur { get { return Torlatec.ClientTools.Localization.lookup("DiscountCur"); } }

        public static string CostValue { get { return Torlatec.ClientTools.Localization.lookup("CostValue"); } }

        public static string NetAmount { get { return Torlatec.ClientTools.Localization.lookup("NetAmount"); } }

        public static string DateOnOrder { get { return Localization.lookup("OrderDate"); } }

        public static string WarehouseName { get { return Localization.lookup("WarehouseName"); } }

        public static string CostRestated { get { return Localization.lookup("CostRestated"); } }

        public static string ExpectedDate { get { return Localization.lookup("ExpectedDate"); } }

        public static string Remaining { get { return Localization.lookup("Remaining"); } }

        public static string QtyOrdered { get { return Localization.lookup("Ordered"); } }

        public static string QtyInvoiced { get { return Localization.lookup("Invoiced"); } }

        public static string DebtorGroup { get { return Localization.lookup("DebtorGroup"); } }

        public static string CreditorGroup { get { return Localization.lookup("CreditorGroup"); } }

        public static string InvoiceNetAmount { get { return Localization.lookup("Invoice") + " " + Localization.lookup("NetAmount"); } }

        public static string InvoiceUnit { get { return Localization.lookup("Invoice") + " " + Localization.lookup("Unit"); } }

        public static string Dimension1Name { get { return Localization.lookup("Dimension") + " 1"; } }

        public static string Dimension2Name { get { return Localization.lookup("Dimension") + " 2"; } }

        public static string Dimension3Name { get { return Localization.lookup("Dimension") + " 3"; } }

        public static string Dimension4Name { get { return Localization.lookup("Dimension") + " 4"; } }

        public static string Dimension5Name { get { return Localization.lookup("Dimension") + " 5"; } }

        public static string InvJournalPostedId { get { return string.Format("{0} ({1})", Localization.lookup("JournalPostedId"), Localization.lookup("Inventory")); } }

        public static string CostPosted { get { return Localization.lookup("CostPosted"); } }

        public static string PartOfBOM { get { return Localization.lookup("BOMLine"); } }

        public static string QtyPrice { get { return Localization.lookup("QtyPrice"); } }

        public static string QtyPriceCur { get { return Localization.lookup("QtyPrice") + " " + Localization.lookup("Currency"); } }

        public static string SumCost { get { return string.Format(Localization.lookup("SumOBJ"), Localization.lookup("CostValue")); } }

        public static string SumQty { get { return string.Format(Localization.lookup("SumOBJ"), Localization.lookup("Qty")); } }

        public static string Marked { get { return Localization.lookup("Marked"); } }

        public static string IsMarked { get { return Localization.lookup("IsMarked"); } }

        public static string HasSeriaBatch { get { return Localization.lookup("HasSeriaBatch"); } }

        public static string YourItemNumber { get { return Localization.lookup("YourItemNumber"); } }

        public static string OurItemNumber { get { return Localization.lookup("OurItemNumber"); } }

        public static string GrossAmount { get { return Localization.lookup("GrossAmount"); } }
    }


    /// <summary>
    /// Sort InvTrans on LineNumber.
    /// </summary>
    public class InvLineSort : IComparer<Torlatec.DataModel.InvTrans>
    {
        public int Compare(Torlatec.DataModel.InvTrans x, Torlatec.DataModel.InvTrans y) { return x._LineNumber - y._LineNumber; }
    }
}
