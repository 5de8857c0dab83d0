/*
 * Client-side, bindable view of a creditor delivery note line, layered over the base record's
 * underscore fields. Setters write the field and raise PropertyChanged so bound views refresh. The
 * item key feeds a lazily loaded item reference (itm), which ItemName, Text, Decimals and
 * StandardVariant read through; changing Item drops that cache. The five variant keys and the
 * warehouse, location and employee keys skip unchanged values, and each variant change also
 * announces its name and the combined Variant string. Read-only lookups (order name, creditor
 * account, warehouse, dimensions, variant detail) go back to ClientHelper on every read rather
 * than caching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools;
using Torlatec.DataModel;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Implements IVariant so the InvVariant helpers used by Variant and VariantName can read and
    /// write the five variant keys of this line.
    /// </summary>
    [ClientTable(LabelKey = "CreditorDeliveryNoteLines")]
    public class CreditorDeliveryNoteLineClient : CreditorDeliveryNoteLine, INotifyPropertyChanged, IVariant
    {
        /// <summary>
        /// Raised by the setters below and by any outside caller of NotifyPropertyChanged;
        /// listeners receive only the property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; when nothing has subscribed, the call does
        /// nothing. It is public, so other code can announce derived values that no setter here
        /// reports.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Cache for the item record that matches _Item; null means not yet loaded. The itm
        /// accessor fills it and the Item setter clears it, and because it is a public field other
        /// code can reset it too.
        /// </summary>
        public IdKey _itm;

        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        public string Item
        {
            get { return _Item; }
            // No equality check here, so every assignment notifies, even with the same key.
            // Clearing _itm makes the next read of itm, ItemName, Text or Decimals look up the new
            // item, although only "Item" is announced.
            set
            {
                _Item = value;
                _itm = null;
                NotifyPropertyChanged("Item");
            }
        }

        /// <summary>
        /// Null when no item record is found for the key.
        /// </summary>
        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName { get { return itm?.KeyName; } }

        [Display(Name = "Date", ResourceType = typeof(DeliveryNoteLineText))]
        public DateTime Date
        {
            get { return _Date; }
            set
            {
                _Date = value;
                NotifyPropertyChanged("Date");
            }
        }

        /// <summary>
        /// Read-only here, so the line number can't be edited through this class.
        /// </summary>
        [Display(Name = "LineNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public int LineNumber { get { return _LineNumber; } }

        [Display(Name = "Qty", ResourceType = typeof(DeliveryNoteLineText))]
        public double Qty
        {
            get { return _Qty; }
            set
            {
                _Qty = value;
                NotifyPropertyChanged("Qty");
            }
        }

        [Display(Name = "Week", ResourceType = typeof(DeliveryNoteLineText))]
        public byte Week
        {
            get { return _Week; }
            set
            {
                _Week = value;
                NotifyPropertyChanged("Week");
            }
        }

        [Display(Name = "DateOnOrder", ResourceType = typeof(DeliveryNoteLineText))]
        public DateTime DateOnOrder
        {
            get { return _DateOnOrder; }
            set
            {
                _DateOnOrder = value;
                NotifyPropertyChanged("DateOnOrder");
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "Unit", ResourceType = typeof(DeliveryNoteLineText))]
        public string Unit
        {
            // Stores the unit as an enum and shows it as the matching display text from
            // AppEnums.ItemUnit.
            get { return AppEnums.ItemUnit.ToString((int)_Unit); }
            // A null or empty value stores unit 0; any other text is converted to its position in
            // the ItemUnit list.
            set { _Unit = (ItemUnit)(string.IsNullOrEmpty(value) ? 0 : AppEnums.ItemUnit.IndexOf(value)); NotifyPropertyChanged("Unit"); }
        }

        [Display(Name = "OrderNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public int OrderNumber { get { return _OrderNumber; } set { _OrderNumber = value; NotifyPropertyChanged("OrderNumber"); } }

        [Display(Name = "DeliveryNoteNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public int DeliveryNoteNumber { get { return _DeliveryNoteNumber; } set { _DeliveryNoteNumber = value; NotifyPropertyChanged("DeliveryNoteNumber"); } }

        [Display(Name = "InvoiceRowId", ResourceType = typeof(DeliveryNoteLineText))]
        public int InvoiceRowId { get { return _InvoiceRowId; } set { _InvoiceRowId = value; NotifyPropertyChanged("InvoiceRowId"); } }

        /// <summary>
        /// Falls back to the item name only when _Text is null; ?? does not treat an empty string
        /// as missing, so _Text = "" returns "" and not the item name.
        /// </summary>
        [Display(Name = "Text", ResourceType = typeof(DeliveryNoteLineText))]
        public string Text { get { return _Text ?? itm?.KeyName; } set { _Text = value; NotifyPropertyChanged("Text"); } }

        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        public string Variant1
        {
            get { return _Variant1; }
            // When the key is equal by ClientHelper.KeyEqual, nothing changes and nothing is
            // raised. Otherwise Variant1Name and the combined Variant are announced as well, since
            // both are computed from this key. Variant2 to Variant5 follow the same pattern.
            set { if (ClientHelper.KeyEqual(_Variant1, value)) return; _Variant1 = value; NotifyPropertyChanged("Variant1"); NotifyPropertyChanged("Variant1Name"); NotifyPropertyChanged("Variant"); }
        }

        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
        public string Variant2
        {
            get { return _Variant2; }
            set { if (ClientHelper.KeyEqual(_Variant2, value)) return; _Variant2 = value; NotifyPropertyChanged("Variant2"); NotifyPropertyChanged("Variant2Name"); NotifyPropertyChanged("Variant"); }
        }

        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(InvVariant3))]
        public string Variant3
        {
            get { return _Variant3; }
            set { if (ClientHelper.KeyEqual(_Variant3, value)) return; _Variant3 = value; NotifyPropertyChanged("Variant3"); NotifyPropertyChanged("Variant3Name"); NotifyPropertyChanged("Variant"); }
        }

        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(InvVariant4))]
        public string Variant4
        {
            get { return _Variant4; }
            set { if (ClientHelper.KeyEqual(_Variant4, value)) return; _Variant4 = value; NotifyPropertyChanged("Variant4"); NotifyPropertyChanged("Variant4Name"); NotifyPropertyChanged("Variant"); }
        }

        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(InvVariant5))]
        public string Variant5
        {
            get { return _Variant5; }
            set { if (ClientHelper.KeyEqual(_Variant5, value)) return; _Variant5 = value; NotifyPropertyChanged("Variant5"); NotifyPropertyChanged("Variant5Name"); NotifyPropertyChanged("Variant"); }
        }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant { get { return InvVariant.VariantStr(this); } set { InvVariant.SetMultiVariant(this, value); } }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string VariantName
        {
            get { return InvVariant.VariantNameStr(this); }
        }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name
        {
            // Looked up by company and key on every read, so a blank or unknown key yields
            // whatever ClientHelper.GetName returns for it.
            get { return ClientHelper.GetName(this.CompanyId, typeof(InvVariant1), _Variant1); }
        }

        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant2Name
        {
            get { return ClientHelper.GetName(this.CompanyId, typeof(InvVariant2), _Variant2); }
        }

        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant3Name
        {
            get { return ClientHelper.GetName(this.CompanyId, typeof(InvVariant3), _Variant3); }
        }

        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant4Name
        {
            get { return ClientHelper.GetName(this.CompanyId, typeof(InvVariant4), _Variant4); }
        }

        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant5Name
        {
            get { return ClientHelper.GetName(this.CompanyId, typeof(InvVariant5), _Variant5); }
        }

        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        public string Warehouse
        {
            get { return _Warehouse; }
            // Changing the warehouse leaves Location as it is; LocationRef resolves the two keys
            // together.
            set { if (ClientHelper.KeyEqual(_Warehouse, value)) return; _Warehouse = value; NotifyPropertyChanged("Warehouse"); }
        }

        [Display(Name = "Location", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(InvLocation))]
        public string Location
        {
            get { return _Location; }
            set { if (ClientHelper.KeyEqual(_Location, value)) return; _Location = value; NotifyPropertyChanged("Location"); }
        }

        [Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        public string Employee
        {
            get { return _Employee; }
            set { if (ClientHelper.KeyEqual(_Employee, value)) return; _Employee = value; NotifyPropertyChanged("Employee"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }

        [Display(Name = "ExpectedDate", ResourceType = typeof(DeliveryNoteLineText))]
        public DateTime ExpectedDate
        {
            get { return _ExpectedDate; }
            set
            {
                _ExpectedDate = value;
                NotifyPropertyChanged("ExpectedDate");
            }
        }

        [Display(Name = "Remaining", ResourceType = typeof(DeliveryNoteLineText))]
        public double Remaining { get { return _Remaining; } set { _Remaining = value; NotifyPropertyChanged("Remaining"); } }

        [Display(Name = "Note", ResourceType = typeof(DeliveryNoteLineText))]
        public string Note { get { return _Note; } set { _Note = value; NotifyPropertyChanged("Note"); } }
        [Display(Name = "ReferenceNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public string ReferenceNumber { get { return _ReferenceNumber; } set { _ReferenceNumber = value; NotifyPropertyChanged("ReferenceNumber"); } }

        [Display(Name = "DiscountPct", ResourceType = typeof(DCOrderText))]
        public double? DiscountPct { get { return ClientHelper.DoubleTestNull(this._DiscountPct); } }

        [Display(Name = "Discount", ResourceType = typeof(DCOrderText))]
        public double? Discount { get { return ClientHelper.DoubleTestNull(this._Discount); } }

        [Display(Name = "QtyPrice", ResourceType = typeof(InvTransText))]
        [Price]
        public double SalesPrice { get { return _Price; } }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "Currency", ResourceType = typeof(DCAccountText))]
        public string Currency { get { return AppEnums.Currencies.ToString((int)_Currency); } }

        /// <summary>
        /// Loads on first read through GetRefForceLoad using _CompanyId and _Item and keeps the
        /// result in _itm. If the lookup returns null, _itm stays null and the next read tries
        /// again.
        /// </summary>
        protected internal IdKey itm { get { return _itm ??= ClientHelper.GetRefForceLoad(_CompanyId, typeof(InvItem), _Item); } }
        /// <summary>
        /// A typed InvItem gives _Decimals directly; any other item record is read through its
        /// "Decimals" property and Convert.ToByte; with no item the result is 2.
        /// </summary>
        public int Decimals { get { return itm is InvItem i2 ? i2._Decimals : itm != null ? Convert.ToByte(ClientHelper.GetProperty(itm, "Decimals")) : (int)2; } }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name { get { return _OrderNumber != 0 ? ClientHelper.GetName(this.CompanyId, typeof(CreditorOrder), NumberConvert.ToString(_OrderNumber)) : null; } }

        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Creditor))]
        [NoSQL]
        public string Account
        {
            // Resolves the creditor account through the linked order: order 0 gives null, and so
            // does a fetched record that is not a DCOrder; otherwise the order's _DCAccount is
            // returned.
            get
            {
                IdKey id;
                if (_OrderNumber != 0)
                    id = ClientHelper.GetRef(this.CompanyId, typeof(CreditorOrder), NumberConvert.ToString(_OrderNumber));
                else
                    return null;
                return (id as DCOrder)?._DCAccount;
            }
        }

        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }
        [Reporting]
        public EmployeeClient RefEmployee { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Reporting]
        public InvVariantDetailClient VariantDetail { get { return (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null) ? ClientHelper.GetRecordClient<InvVariantDetailClient>(_CompanyId, typeof(Torlatec.DataModel.InvVariantDetail), InvVariantDetail.CreateKey(this)) : ClientHelper.ReturnEmptyRecord ? ClientHelper.GetEmptyRow<InvVariantDetailClient>(_CompanyId, typeof(Torlatec.DataModel.InvVariantDetail)) : null; } }
        [Reporting]
        public InvStandardVariantClient StandardVariant
        {
            get
            {
                // Copying itm into a local reads the lazy property, and so runs any lookup, only
                // once per call.
                var itm = this.itm;
                if (itm != null)
                {
                    // A typed InvItem supplies _StandardVariant directly; any other item record is
                    // read through its "StandardVariant" property and converted to a short key.
                    if (itm is InvItem i2)
                        return ClientHelper.GetRefClient<InvStandardVariantClient>(_CompanyId, typeof(Torlatec.DataModel.InvStandardVariant), i2._StandardVariant);
                    var v = Convert.ToInt16(ClientHelper.GetProperty(itm, "StandardVariant"));
                    return ClientHelper.GetRefClient<InvStandardVariantClient>(_CompanyId, typeof(Torlatec.DataModel.InvStandardVariant), v);
                }
                return null;
            }
        }

        [Reporting]
        public InvWarehouseClient WarehouseRef { get { return ClientHelper.GetRefClient<InvWarehouseClient>(_CompanyId, typeof(Torlatec.DataModel.InvWarehouse), _Warehouse); } }
        [Reporting]
        public InvLocationClient LocationRef { get { return InvLocationClient.Lookup(_CompanyId, _Warehouse, _Location); } }

        /// <summary>
        /// Enumerates the serial/batch list held in the base record's InvoiceSerieBatchLst.
        /// </summary>
        public IEnumerable<InvSerieBatchClient> SerieBatches => InvoiceSerieBatchLst;

        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(this.CompanyId, typeof(GLDimType1), _Dim1); } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(this.CompanyId, typeof(GLDimType2), _Dim2); } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(this.CompanyId, typeof(GLDimType3), _Dim3); } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(this.CompanyId, typeof(GLDimType4), _Dim4); } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(this.CompanyId, typeof(GLDimType5), _Dim5); } }

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
