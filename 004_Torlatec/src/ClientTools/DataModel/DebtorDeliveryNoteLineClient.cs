/*
 * Presents a debtor delivery note line as an editable client object. Its setters write the base
 * fields and raise PropertyChanged, and its extra properties are lookups that are never stored:
 * item name, variant names, account and order name. It also offers Reporting references to related
 * records. The item record is loaded lazily into _itm and cleared when Item changes. ItemName,
 * Text, Decimals and StandardVariant all read it through itm. Variant setters skip values that are
 * already key-equal and also notify the composite Variant and per-variant Name properties.
 * Order-based Name and Account find the DebtorOrder by the order number converted to a string.
 */
using System;
using System.Collections.Generic;
using static Torlatec.ClientTools.Localization;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "DebtorDeliveryNoteLines")]
    public class DebtorDeliveryNoteLineClient : DebtorDeliveryNoteLine, INotifyPropertyChanged, IVariant
    {
        /// <summary>
        /// Cache for the item record behind Item. A null value means it is not loaded yet, and the
        /// field is public so other code can clear or preset it.
        /// </summary>
        public IdKey _itm;
        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public string Item
        {
            get { return _Item; }
            // Clears the cache so the next itm read loads the new item. Only "Item" is announced,
            // so ItemName and Text listeners get no change event.
            set { _Item = value; _itm = null; NotifyPropertyChanged("Item"); }
        }
        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName
        {
            get
            {
                // Null when no item is set or the lookup finds nothing.
                return itm?.KeyName;
            }
        }
        [Display(Name = "Date", ResourceType = typeof(DeliveryNoteLineText))]
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; NotifyPropertyChanged("Date"); }
        }
        [Display(Name = "LineNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public int LineNumber
        {
            get { return _LineNumber; }
        }
        [Display(Name = "Qty", ResourceType = typeof(DeliveryNoteLineText))]
        public double Qty
        {
            get { return _Qty; }
            set { _Qty = value; NotifyPropertyChanged("Qty"); }
        }
        [Display(Name = "Week", ResourceType = typeof(DeliveryNoteLineText))]
        public Byte Week
        {
            get { return _Week; }
            set { _Week = value; NotifyPropertyChanged("Week"); }
        }
        [Display(Name = "DateOnOrder", ResourceType = typeof(DeliveryNoteLineText))]
        public DateTime DateOnOrder
        {
            get { return _DateOnOrder; }
            set { _DateOnOrder = value; NotifyPropertyChanged("DateOnOrder"); }
        }
        [Display(Name = "Unit", ResourceType = typeof(DeliveryNoteLineText))]
        [AppEnum(EnumName="ItemUnit")]
        public string Unit
        {
            get { return AppEnums.ItemUnit.ToString((int)_Unit); }
            // A null or empty value stores enum code 0. Any other text stores its position in the
            // ItemUnit list, so text at index 3 stores unit 3.
            set { _Unit = string.IsNullOrEmpty(value) ? (ItemUnit)0 : (ItemUnit)AppEnums.ItemUnit.IndexOf(value); NotifyPropertyChanged("Unit"); }
        }
        [Display(Name = "OrderNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public int OrderNumber
        {
            get { return _OrderNumber; }
            set { _OrderNumber = value; NotifyPropertyChanged("OrderNumber"); }
        }
        
        [Display(Name = "DeliveryNoteNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public int DeliveryNoteNumber
        {
            get { return _DeliveryNoteNumber; }
            set { _DeliveryNoteNumber = value; NotifyPropertyChanged("DeliveryNoteNumber"); }
        }
        
        [Display(Name = "InvoiceRowId", ResourceType = typeof(DeliveryNoteLineText))]
        public int InvoiceRowId
        {
            get { return _InvoiceRowId; }
            set { _InvoiceRowId = value; NotifyPropertyChanged("InvoiceRowId"); }
        }
        [Display(Name = "Text", ResourceType = typeof(DeliveryNoteLineText))]
        public string Text
        {
            get
            { 
               // Stored text wins. Only a null _Text falls back to the item name, so an empty
               // string stays empty.
               return _Text ?? itm?.KeyName;
            }
            set { _Text = value; NotifyPropertyChanged("Text"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1
        {
            get { return _Variant1; }
            set 
            {
                // Key-equal values return early so that bindings get no redundant change events. A
                // real change also announces Variant1Name and Variant, which are derived from this
                // field.
                if (ClientHelper.KeyEqual(_Variant1, value))
                    return;
                _Variant1 = value;
                NotifyPropertyChanged("Variant1");
                NotifyPropertyChanged("Variant1Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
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
        [ForeignKey(ForeignKeyTable = typeof(InvVariant3))]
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
        [ForeignKey(ForeignKeyTable = typeof(InvVariant4))]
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
        [ForeignKey(ForeignKeyTable = typeof(InvVariant5))]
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
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant 
        { 
          // Combines the five variant fields into one string through InvVariant. The setter passes
          // the string to SetMultiVariant, which spreads it back over the fields.
          get { return InvVariant.VariantStr(this); }
          set { InvVariant.SetMultiVariant(this, value); }
        }
        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string VariantName
        {
            // Built by InvVariant from this line's variant fields, so it stays current as each
            // field changes.
            get { return InvVariant.VariantNameStr(this); }
        }
        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name
        {
            // Each read looks up the name afresh, and the Variant1 setter raises this property's
            // change event.
            get { return ClientHelper.GetName(CompanyId, typeof(InvVariant1), _Variant1); }
        }
        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant2Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvVariant2), _Variant2); }
        }
        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant3Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvVariant3), _Variant3); }
        }
        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant4Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvVariant4), _Variant4); }
        }
        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant5Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvVariant5), _Variant5); }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
        public string Warehouse
        {
            get { return _Warehouse; }
            set 
            {
                // Changing the warehouse leaves Location unchanged and raises no LocationRef
                // notification.
                if (ClientHelper.KeyEqual(_Warehouse, value))
                    return;
                _Warehouse = value;
                NotifyPropertyChanged("Warehouse");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvLocation))]
        [Display(Name = "Location", ResourceType = typeof(DCOrderText))]
        public string Location
        {
            get { return _Location; }
            set 
            {
                // Only the location key is compared. LocationRef pairs it with Warehouse when
                // resolving.
                if (ClientHelper.KeyEqual(_Location, value))
                    return;
                _Location = value;
                NotifyPropertyChanged("Location");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        public string Employee
        {
            get { return _Employee; }
            set 
            {
                if (ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            // The dimension setters have no KeyEqual check, so assigning the same value still
            // raises PropertyChanged.
            get { return _Dim1; }
            set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); }
        }
        [Display(Name = "ExpectedDate", ResourceType = typeof(DeliveryNoteLineText))]
        public DateTime ExpectedDate
        {
            get { return _ExpectedDate; }
            set { _ExpectedDate = value; NotifyPropertyChanged("ExpectedDate"); }
        }
        [Display(Name = "Remaining", ResourceType = typeof(DeliveryNoteLineText))]
        public double Remaining
        {
            get { return _Remaining; }
            set { _Remaining = value; NotifyPropertyChanged("Remaining"); }
        }
        [Display(Name = "Note", ResourceType = typeof(DeliveryNoteLineText))]
        public string Note
        {
            get { return _Note; }
            set { _Note = value; NotifyPropertyChanged("Note"); }
        }
        [Display(Name = "ReferenceNumber", ResourceType = typeof(DeliveryNoteLineText))]
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set { _ReferenceNumber = value; NotifyPropertyChanged("ReferenceNumber"); }
        }
        [Display(Name = "DiscountPct", ResourceType = typeof(DCOrderText))]
        public double? DiscountPct
        {
            // Read-only. ClientHelper.DoubleTestNull decides when the stored number is shown as
            // null.
            get { return ClientHelper.DoubleTestNull(_DiscountPct); }
        }
        [Display(Name = "Discount", ResourceType = typeof(DCOrderText))]
        public double? Discount
        {
            get { return ClientHelper.DoubleTestNull(_Discount); }
        }
        [Display(Name = "QtyPrice", ResourceType = typeof(InvTransText))]
        [Price]
        public double SalesPrice
        {
            // Read-only view of _Price under the name SalesPrice.
            get { return _Price; }
        }
        [Display(Name = "Currency", ResourceType = typeof(DCAccountText))]
        [AppEnum(EnumName = "Currencies")]
        public string Currency
        {
            get
            {
                return AppEnums.Currencies.ToString((int)_Currency);
            }
        }
        protected internal IdKey itm
        {
            // Loaded with GetRefForceLoad on first use and cached afterwards. If the lookup
            // returns null, the cache stays null and every later read tries again.
            get { return _itm ?? (_itm = ClientHelper.GetRefForceLoad(_CompanyId, typeof(InvItem), _Item)); }
        }
        public int Decimals
        {
            get
            {
                // Reads the property once into a local so the lazy lookup runs at most once per
                // call.
                var itm = this.itm;
                if (itm != null)
                {
                    // A concrete InvItem supplies _Decimals directly. Any other key type has its
                    // "Decimals" property read by name and converted to a byte. With no item at
                    // all the result is 2.
                    var item = itm as InvItem;
                    if (item != null)
                        return item._Decimals;
                    return Convert.ToByte(ClientHelper.GetProperty(itm, "Decimals"));
                }
                return 2;
            }
        }
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name
        {
            get
            {
                // Order number 0 means the line has no order, so the method returns null.
                // Otherwise the DebtorOrder is looked up by the string form of the number, for
                // example 1234 becomes "1234".
                return _OrderNumber != 0 ? ClientHelper.GetName(CompanyId, typeof(DebtorOrder), NumberConvert.ToString(this._OrderNumber)) : null;
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string Account
        {
            get
            {
                // Same lookup as Name. If the fetched record is not a DCOrder, the as cast yields
                // null and so does the account.
                return _OrderNumber != 0 ? (ClientHelper.GetRef(CompanyId, typeof(DebtorOrder), NumberConvert.ToString(this._OrderNumber)) as DCOrder)?._DCAccount : null;
            }
        }
        [Reporting]
        public InvItemClient InvItem
        {
            get
            {
                // Unlike itm, this reference is not cached on the line and is resolved again on
                // every read.
                return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(InvItem), _Item);
            }
        }
        [Reporting]
        public EmployeeClient RefEmployee
        {
            get
            {
                return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Employee), _Employee);
            }
        }

        [Reporting]
        public InvVariantDetailClient VariantDetail
        {
            get
            {
                // If any of the five variant fields is set, the method fetches the
                // InvVariantDetail record keyed from this line's variants. With none set it
                // returns an empty row when ReturnEmptyRecord is on, and null otherwise.
                if (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null)
                    return ClientHelper.GetRecordClient<InvVariantDetailClient>(_CompanyId, typeof(InvVariantDetail), InvVariantDetail.CreateKey((IVariant)this));

                if (ClientHelper.ReturnEmptyRecord)
                    return ClientHelper.GetEmptyRow<InvVariantDetailClient>(_CompanyId, typeof(InvVariantDetail));

                return null;
            }
        }
        [Reporting]
        public InvStandardVariantClient StandardVariant
        {
            get
            {
                // Takes the standard variant from the cached item. A concrete InvItem supplies the
                // field directly, while other key types have the "StandardVariant" property read
                // by name and converted to Int16. No item gives null.
                var itm = this.itm;
                if (itm != null)
                {
                    var item = itm as InvItem;
                    if (item != null)
                        return ClientHelper.GetRefClient<InvStandardVariantClient>(_CompanyId, typeof(InvStandardVariant), item._StandardVariant);

                    var v = Convert.ToInt16(ClientHelper.GetProperty(itm, "StandardVariant"));
                    return ClientHelper.GetRefClient<InvStandardVariantClient>(_CompanyId, typeof(InvStandardVariant), v);
                }
                return null;
            }
        }
        [Reporting]
        public InvWarehouseClient WarehouseRef
        {
            get
            {
                return ClientHelper.GetRefClient<InvWarehouseClient>(_CompanyId, typeof(InvWarehouse), _Warehouse);
            }
        }
        [Reporting]
        public InvLocationClient LocationRef
        {
            get
            {
                // Passes both warehouse and location to the lookup, so the same location code
                // under another warehouse resolves to a different record.
                return InvLocationClient.Lookup(_CompanyId, _Warehouse, _Location);
            }
        }
        /// <summary>
        /// Exposes the inherited InvoiceSerieBatchLst under an enumerable name.
        /// </summary>
        public IEnumerable<InvSerieBatchClient> SerieBatches { get { return InvoiceSerieBatchLst; } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef
        {
            get
            {
                // Resolved through Global by CompanyId on each read.
                return Global.CompanyRef(CompanyId);
            }
        }

        [Reporting]
        public GLDimType1Client RefDimension1
        {
            // Each dimension reference resolves the matching GLDimType table by the stored code,
            // one table for each of the five dimensions.
            get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(GLDimType1), _Dim1); }
        }
        [Reporting]
        public GLDimType2Client RefDimension2
        {
            get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(GLDimType2), _Dim2); }
        }
        [Reporting]
        public GLDimType3Client RefDimension3
        {
            get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(GLDimType3), _Dim3); }
        }
        [Reporting]
        public GLDimType4Client RefDimension4
        {
            get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(GLDimType4), _Dim4); }
        }
        [Reporting]
        public GLDimType5Client RefDimension5
        {
            get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(GLDimType5), _Dim5); }
        }
    }
}
