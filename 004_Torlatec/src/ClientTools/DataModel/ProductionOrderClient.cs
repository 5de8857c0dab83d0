/*
 * Wraps a production order record for client display and editing, mapping readable property names
 * onto the base record's fields, for example ProductionNumber onto _OrderNumber and Account onto
 * _DCAccount. Each setter writes its field and raises change notifications for itself and for the
 * derived properties that read the same field, so bound views refresh names, remaining quantity
 * and decimal count. Name-style properties resolve their text on every read through ClientHelper
 * lookups keyed by CompanyId and the stored key, so nothing is cached here. Child lines and
 * bill-of-material entries are held in indexed reference slots of the base entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.Util;
using Torlatec.DataModel;
using Torlatec.ClientTools;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Represents one production order row; ClientTable gives it the ProductionOrders label key,
    /// and as an IVariant the record is handed directly to the InvVariant helpers used by Variant
    /// and VariantName.
    /// </summary>
    [ClientTable(LabelKey="ProductionOrders")]
    public class ProductionOrderClient : ProductionOrder, TorlatecChildEntity, IVariant
    {
        /// <summary>
        /// KeyName returns the produced item's looked-up name, not the production number, while
        /// PropertyOfKeyStr names ProductionNumber as the key property.
        /// </summary>
        public override string KeyName { get { return Name; } }
        public override string PropertyOfKeyStr { get { return "ProductionNumber"; } }

        /// <summary>
        /// A public field with no logic here; LocationSource at the end only exposes it read-only,
        /// so code that fills it must set this field directly.
        /// </summary>
        public object locationSource;

        [Key, NoSQL]
        public int PrimaryKeyId { get { return RowId; } }

        [Display(Name = "ProductionNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public Int32 ProductionNumber
        {
            get { return _OrderNumber; }
            set { _OrderNumber = value; NotifyPropertyChanged("ProductionNumber"); }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Display(Name = "ProdItem", ResourceType = typeof(DCOrderText))]
        [Required]
        public string ProdItem
        {
            get { return _ProdItem; }
            // Unlike the variant setters, there is no equality check, so assigning the same item
            // still raises all four notifications; Name, Item and Decimals are raised because each
            // one reads _ProdItem.
            set
            {
                _ProdItem = value;
                NotifyPropertyChanged("ProdItem");
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("Decimals");
            }
        }
        [Display(Name = "ProdQty", ResourceType = typeof(DCOrderText))]
        public double ProdQty { get { return _ProdQty; } set { _ProdQty = value; NotifyPropertyChanged("ProdQty"); NotifyPropertyChanged("Remaining"); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant1))]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1
        {
            get { return _Variant1; }
            set
            {
                // KeyEqual returns early for an unchanged key, so no notifications fire; the same
                // guard appears on each variant setter and on the Warehouse and Location setters.
                if (ClientHelper.KeyEqual(_Variant1, value))
                    return;
                _Variant1 = value;
                NotifyPropertyChanged("Variant1");
                // Variant1Name and the combined Variant string both read _Variant1, so they are
                // refreshed with it; Variant2 to Variant5 follow the same pattern.
                NotifyPropertyChanged("Variant1Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant2))]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        public string Variant2
        {
            get { return _Variant2; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant2, value))
                    return;
                _Variant2 = value;
                NotifyPropertyChanged("Variant2");
                NotifyPropertyChanged("Variant2Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant3))]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant3, value))
                    return;
                _Variant3 = value;
                NotifyPropertyChanged("Variant3");
                NotifyPropertyChanged("Variant3Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant4))]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant4, value))
                    return;
                _Variant4 = value;
                NotifyPropertyChanged("Variant4");
                NotifyPropertyChanged("Variant4Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant5))]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant5, value))
                    return;
                _Variant5 = value;
                NotifyPropertyChanged("Variant5");
                NotifyPropertyChanged("Variant5Name");
                NotifyPropertyChanged("Variant");
            }
        }

        /// <summary>
        /// Read-only alias of _ProdItem; the ProdItem setter raises Item, so bindings to this alias
        /// stay current.
        /// </summary>
        public string Item { get { return _ProdItem; } }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant1Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant1), _Variant1); } }

        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant2Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant2), _Variant2); } }

        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant3Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant3), _Variant3); } }

        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant4Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant4), _Variant4); } }

        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant5Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant5), _Variant5); } }

        [Display(Name = "WarehouseName", ResourceType = typeof(InvTransText)), NoSQL]
        public string WarehouseName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvWarehouse), _Warehouse); }
        }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant
        {
            // Both directions go to InvVariant with this record: the getter returns VariantStr,
            // and the setter passes the text to SetMultiVariant.
            get { return InvVariant.VariantStr(this); }
            set { InvVariant.SetMultiVariant(this, value); }
        }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string VariantName
        {
            get { return InvVariant.VariantNameStr(this); }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
        public string Warehouse
        {
            get { return _Warehouse; }
            set
            {
                if (ClientHelper.KeyEqual(_Warehouse, value))
                    return;
                _Warehouse = value;
                NotifyPropertyChanged("Warehouse");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvLocation))]
        [Display(Name = "Location", ResourceType = typeof(DCOrderText))]
        public string Location
        {
            get { return _Location; }
            set
            {
                if (ClientHelper.KeyEqual(_Location, value))
                    return;
                _Location = value;
                NotifyPropertyChanged("Location");
            }
        }

        [Display(Name = "Name", ResourceType = typeof(InventoryText)), NoSQL]
        public string Name { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvItem), _ProdItem); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.ProductionOrderGroup))]
        [Display(Name = "Group", ResourceType = typeof(DCOrderText))]
        public string Group
        {
            get { return _Group; }
            set
            {
                // No equality check: every assignment notifies Group and GroupName, even when the
                // value is the same.
                _Group = value;
                NotifyPropertyChanged("Group");
                NotifyPropertyChanged("GroupName");
            }
        }

        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText)), NoSQL]
        public string GroupName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.ProductionOrderGroup), _Group); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        public string Account
        {
            // Account edits _DCAccount, the debtor key; its caption comes from
            // DCOrderText.DAccount, and AccountName re-reads the debtor name from this key.
            get { return _DCAccount; }
            set
            {
                _DCAccount = value;
                NotifyPropertyChanged("Account");
                NotifyPropertyChanged("AccountName");
            }
        }

        [Display(Name = "AccountName", ResourceType = typeof(DCOrderText)), NoSQL]
        public string AccountName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); } }


        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrder))]
        [Display(Name = "SalesOrder", ResourceType = typeof(DCOrderText))]
        public string RelatedOrder { get { return _RelatedOrder != 0 ? NumberConvert.ToString(_RelatedOrder) : null; } set { _RelatedOrder = (int)NumberConvert.ToInt(value); NotifyPropertyChanged("RelatedOrder"); } }

        [Display(Name = "BatchNumber", ResourceType = typeof(DCOrderText)), StringLength(40)]
        public string BatchNumber { get { return _BatchNumber; } set { _BatchNumber = value; NotifyPropertyChanged("BatchNumber"); } }

        [Display(Name = "Expire", ResourceType = typeof(InvSerieBatchText))]
        public DateTime Expire { get { return _DueDate; } set { _DueDate = value; NotifyPropertyChanged("Expire"); } }

        [Display(Name = "PutOnStock", ResourceType = typeof(DCOrderText))]
        public double ProducedQty { get { return _ProducedQty; } set { _ProducedQty = value; NotifyPropertyChanged("ProducedQty"); NotifyPropertyChanged("Remaining"); } }

        [AppEnum(EnumName = "StorageRegisterPurchage")]
        [Display(Name = "Storage", ResourceType = typeof(DCOrderText))]
        public string Storage
        {
            // Storage is held as a StorageRegister value and shown as the StorageRegisterPurchage
            // entry at that integer position.
            get { return AppEnums.StorageRegisterPurchage.ToString((int)_Storage); }
            set
            {
                // A null value is ignored, so the current setting stays. Otherwise the text's
                // index in the same list is cast back to StorageRegister, and only a different
                // value is stored and notified.
                if (value != null)
                {
                    StorageRegister StorageRegister = (StorageRegister)AppEnums.StorageRegisterPurchage.IndexOf(value);
                    if (StorageRegister != _Storage)
                    {
                        _Storage = StorageRegister;
                        NotifyPropertyChanged("Storage");
                    }
                }
            }
        }

        [Display(Name = "Remaining", ResourceType = typeof(DCOrderText)), NoSQL]
        public double Remaining { get { return _ProdQty - _ProducedQty; } }

        public int Decimals
        {
            get
            {
                // A typed InvItem reference gives _Decimals directly; any other reference object
                // has its Decimals property read and converted to byte. With no item or no
                // reference found, the value falls back to 2.
                if (_ProdItem != null)
                {
                    var r = ClientHelper.GetRef(CompanyId, typeof(InvItem), _ProdItem);
                    if (r != null)
                    {
                        var i = r as InvItem;
                        if (i != null)
                            return i._Decimals;
                        else
                            return Convert.ToByte(ClientHelper.GetProperty(r, "Decimals"));
                    }
                }
                return 2;
            }
        }

        public IEnumerable<ProductionOrderLineClient> Lines
        {
            // Lines and BOMs are held in the base entity's reference slots 4 and 5; each getter
            // casts whatever its matching setter stored, so a getter and its setter must keep
            // using the same index.
            get { return (IEnumerable<ProductionOrderLineClient>)getRef(4); }
            set { setRef(value, 4); }
        }
        public IEnumerable<InvBOMClient> BOMs
        {
            get { return (IEnumerable<InvBOMClient>)getRef(5); }
            set { setRef(value, 5); }
        }

        [Reporting]
        public InvItemClient ProdItemRef { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _ProdItem); } }
        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); } }
        [Reporting]
        public DebtorOrderClient RelatedOrderRef { get { return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(DebtorOrder), NumberConvert.ToStringNull(_RelatedOrder)); } }
        public object LocationSource { get { return locationSource; } }
    }
}
