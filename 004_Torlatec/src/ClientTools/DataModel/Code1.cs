/*
 * Wraps customer and vendor price list records for data binding, and orders price list lines for
 * lookup. Most property setters write the inherited backing field and then raise PropertyChanged
 * with the property's own name, so bound views refresh. Currency is stored as a byte index into
 * AppEnums.Currencies and exposed as its name. InheritPriceList and CompanyRef are not cached:
 * each read looks up the linked list or company again. InvPristListLineSort sorts lines by type,
 * then item, variant and group keys, then priority and quantity in an order set by FirstMatch, and
 * finally by RowId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Common.Attributes;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Customer price list record for binding. The table label comes from the "CustomerPriceLists"
    /// key.
    /// </summary>
    [ClientTable(LabelKey="CustomerPriceLists")]
    public class DebtorPriceListClient : DebtorPriceList, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Name is the key and is required. The 40-character limit is only an annotation: the
        /// setter stores any length and leaves checking to code that reads the annotations.
        /// </summary>
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvPriceListClientText))]
        [Key]
        [Required]
        public string Name
        {
            get { return _Name; }
            // The notification is raised on every assignment, even when the new value equals the
            // old one.
            set { this._Name = value; NotifyPropertyChanged("Name"); }
        }
        [Display(Name = "ValidFrom", ResourceType = typeof(InvPriceListClientText))]

        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set { this._ValidFrom = value; NotifyPropertyChanged("ValidFrom"); }
        }
        [Display(Name = "ValidTo", ResourceType = typeof(InvPriceListClientText))]

        public DateTime ValidTo
        {
            get { return _ValidTo; }
            set { this._ValidTo = value; NotifyPropertyChanged("ValidTo"); }
        }
        /// <summary>
        /// Holds the Name of another customer price list. InheritPriceList resolves that name to a
        /// client object.
        /// </summary>
        [ForeignKey(ForeignKeyTable=typeof(DebtorPriceList))]
        [Display(Name = "LinkToPricelist", ResourceType = typeof(InvPriceListClientText))]

        public string LinkToPricelist
        {
            get { return _LinkToPricelist; }
            set { this._LinkToPricelist = value; NotifyPropertyChanged("LinkToPricelist"); }
        }
        [Display(Name = "Currency", ResourceType = typeof(InvPriceListClientText))]
        [AppEnum(EnumName = "Currencies")]

        public string Currency
        {
            // The stored byte is turned back into a currency name through AppEnums.Currencies. For
            // example, if the setter stored 3, this getter returns whatever name ToString gives
            // for 3.
            get { return AppEnums.Currencies.ToString(_Currency); }
            // A null value is ignored: the stored currency stays as it was and no notification is
            // raised. Otherwise the name's position from IndexOf is cast to byte and stored.
            set { if (value == null) return; _Currency = (byte)AppEnums.Currencies.IndexOf(value); NotifyPropertyChanged("Currency"); }
        }
        [Display(Name = "Active", ResourceType = typeof(InvPriceListClientText))]

        public bool Active
        {
            get { return _Active; }
            set { this._Active = value; NotifyPropertyChanged("Active"); }
        }
        [Display(Name = "InclVat", ResourceType = typeof(InvPriceListClientText))]

        public bool InclVat
        {
            get { return _InclVat; }
            set { this._InclVat = value; NotifyPropertyChanged("InclVat"); }
        }
        /// <summary>
        /// Only the customer class has MarginRatio, RoundMargin and SalesCharge. This label is
        /// resolved from DCInvoiceText rather than InvPriceListClientText.
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]

        public double MarginRatio
        {
            get { return _MarginRatio; }
            set { this._MarginRatio = value; NotifyPropertyChanged("MarginRatio"); }
        }
        [Display(Name = "RoundMargin", ResourceType = typeof(InvPriceListClientText))]

        public bool RoundMargin
        {
            get { return _RoundMargin; }
            set { this._RoundMargin = value; NotifyPropertyChanged("RoundMargin"); }
        }
        [Display(Name = "SalesCharge", ResourceType = typeof(InvPriceListClientText))]

        public double SalesCharge
        {
            get { return _SalesCharge; }
            set { this._SalesCharge = value; NotifyPropertyChanged("SalesCharge"); }
        }
        [Display(Name = "FirstMatch", ResourceType = typeof(InvPriceListClientText))]

        public bool FirstMatch
        {
            get { return _FirstMatch; }
            set { this._FirstMatch = value; NotifyPropertyChanged("FirstMatch"); }
        }
        [Display(Name = "PriceUpdate", ResourceType = typeof(InvPriceListClientText))]

        public bool PriceUpdate
        {
            get { return _PriceUpdate; }
            set { this._PriceUpdate = value; NotifyPropertyChanged("PriceUpdate"); }
        }
        [Display(Name = "UseDeliveryDate", ResourceType = typeof(InvPriceListClientText))]

        public bool UseDeliveryDate
        {
            get { return _UseDeliveryDate; }
            set { this._UseDeliveryDate = value; NotifyPropertyChanged("UseDeliveryDate"); }
        }
        [Display(Name = "PriceAndDiscount", ResourceType = typeof(InvPriceListClientText))]
        
        public bool PriceAndDiscount
        {
            get { return _PriceAndDiscount; }
            set { this._PriceAndDiscount = value; NotifyPropertyChanged("PriceAndDiscount"); }
        }
        [Display(Name = "DiscountGroupFirst", ResourceType = typeof(InvPriceListClientText))]

        public bool DiscountGroupFirst
        {
            get { return _DiscountGroupFirst; }
            set { this._DiscountGroupFirst = value; NotifyPropertyChanged("DiscountGroupFirst"); }
        }

        /// <summary>
        /// Bound views subscribe here to be told which property changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so outside code can also raise a change for any name. If there are no
        /// subscribers, nothing is raised.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Resolved on every read from this record's CompanyId and the raw link field. The object
        /// is never stored, so a changed link shows up on the next read.
        /// </summary>
        [Reporting]
        public DebtorPriceListClient InheritPriceList
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorPriceListClient>(this.CompanyId, typeof(DebtorPriceList), _LinkToPricelist);
            }
        }

        /// <summary>
        /// Returns the record itself. JsonIgnore keeps the serializer from following this
        /// self-reference.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }
        /// <summary>
        /// Looked up through Global on every read, using this record's CompanyId.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef
        {
            get
            {
                return Global.CompanyRef(CompanyId);
            }
        }    
    }    

    /// <summary>
    /// Vendor counterpart of the customer class with the same binding pattern, minus the margin and
    /// sales charge fields. Its label key is "VendorPriceLists".
    /// </summary>
    [ClientTable(LabelKey="VendorPriceLists")]
    public class CreditorPriceListClient : CreditorPriceList, System.ComponentModel.INotifyPropertyChanged
    {
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvPriceListClientText))]
        [Key]
        [Required]
        public string Name
        {
            get { return _Name; }
            set { this._Name = value; NotifyPropertyChanged("Name"); }
        }
        [Display(Name = "ValidFrom", ResourceType = typeof(InvPriceListClientText))]
      
        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set { this._ValidFrom = value; NotifyPropertyChanged("ValidFrom"); }
        }
        [Display(Name = "ValidTo", ResourceType = typeof(InvPriceListClientText))]
        
        public DateTime ValidTo
        {
            get { return _ValidTo; }
            set { this._ValidTo = value; NotifyPropertyChanged("ValidTo"); }
        }
        /// <summary>
        /// Points at another vendor price list. The foreign key names CreditorPriceList, not the
        /// customer table.
        /// </summary>
        [ForeignKey(ForeignKeyTable=typeof(CreditorPriceList))]
        [Display(Name = "LinkToPricelist", ResourceType = typeof(InvPriceListClientText))]

        public string LinkToPricelist
        {
            get { return _LinkToPricelist; }
            set { this._LinkToPricelist = value; NotifyPropertyChanged("LinkToPricelist"); }
        }
        [Display(Name = "Currency", ResourceType = typeof(InvPriceListClientText))]
        [AppEnum(EnumName="Currencies")]

        public string Currency
        {
            get { return AppEnums.Currencies.ToString(_Currency); }
            // Same currency handling as the customer class: null is ignored, and any other name is
            // stored as its byte index.
            set { if (value == null) return;_Currency = (byte)AppEnums.Currencies.IndexOf(value); NotifyPropertyChanged("Currency"); }
        }
        [Display(Name = "Active", ResourceType = typeof(InvPriceListClientText))]
 
        public bool Active
        {
            get { return _Active; }
            set { this._Active = value; NotifyPropertyChanged("Active"); }
        }
        [Display(Name = "InclVat", ResourceType = typeof(InvPriceListClientText))]
    
        public bool InclVat
        {
            get { return _InclVat; }
            set { this._InclVat = value; NotifyPropertyChanged("InclVat"); }
        }
        [Display(Name = "FirstMatch", ResourceType = typeof(InvPriceListClientText))]
  
        public bool FirstMatch
        {
            get { return _FirstMatch; }
            set { this._FirstMatch = value; NotifyPropertyChanged("FirstMatch"); }
        }
        [Display(Name = "PriceUpdate", ResourceType = typeof(InvPriceListClientText))]
     
        public bool PriceUpdate
        {
            get { return _PriceUpdate; }
            set { this._PriceUpdate = value; NotifyPropertyChanged("PriceUpdate"); }
        }
        [Display(Name = "UseDeliveryDate", ResourceType = typeof(InvPriceListClientText))]
        
        public bool UseDeliveryDate
        {
            get { return _UseDeliveryDate; }
            set { this._UseDeliveryDate = value; NotifyPropertyChanged("UseDeliveryDate"); }
        }
        [Display(Name = "PriceAndDiscount", ResourceType = typeof(InvPriceListClientText))]
        
        public bool PriceAndDiscount
        {
            get { return _PriceAndDiscount; }
            set { this._PriceAndDiscount = value; NotifyPropertyChanged("PriceAndDiscount"); }
        }

        [Display(Name = "DiscountGroupFirst", ResourceType = typeof(InvPriceListClientText))]

        public bool DiscountGroupFirst
        {
            get { return _DiscountGroupFirst; }
            set { this._DiscountGroupFirst = value; NotifyPropertyChanged("DiscountGroupFirst"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        [Reporting]
        public CreditorPriceListClient InheritPriceList
        {
            get
            {
                // Resolves the link against the vendor price list table with this record's
                // CompanyId.
                return ClientHelper.GetRefClient<CreditorPriceListClient>(this.CompanyId, typeof(CreditorPriceList), _LinkToPricelist);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef
        {
            get
            {
                return Global.CompanyRef(CompanyId);
            }
        }
    }

    /// <summary>
    /// Implements both the generic and non-generic comparer, so it works with typed lists and with
    /// untyped sorts.
    /// </summary>
    public class InvPristListLineSort : IComparer<InvPriceListLine>, IComparer
    {
        /// <summary>
        /// Chooses whether priority is compared before quantity. The parameterless constructor
        /// leaves it false, so quantity comes first.
        /// </summary>
        bool FirstMatch;
        public InvPristListLineSort(bool FirstMatch)
        {
            this.FirstMatch = FirstMatch;
        }
        public InvPristListLineSort() { }

        /// <summary>
        /// Compares fields in a fixed order and returns the first non-zero result. As a result,
        /// lines for the same type, item, variants and groups end up next to each other.
        /// </summary>
        public int Compare(InvPriceListLine _x, InvPriceListLine _y)
        {
            int compResult; 
            
            // The sign of the difference orders lines by DCType before any text field.
            compResult = _x._DCType- _y._DCType;
            if (compResult != 0) return compResult;

            // String.Compare treats null as less than any string, so lines with no item sort ahead
            // of lines that have one. The same holds for each variant and group compared below.
            compResult = String.Compare(_x._Item, _y._Item);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._Variant1, _y._Variant1);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._Variant2, _y._Variant2);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._Variant3, _y._Variant3);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._Variant4, _y._Variant4);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._Variant5, _y._Variant5);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._DiscountGroup, _y._DiscountGroup);
            if (compResult != 0) return compResult;

            compResult = String.Compare(_x._ItemGroup, _y._ItemGroup);
            if (compResult != 0) return compResult;

            // Suppose two lines match on every key, one with priority 1 and quantity 10, the other
            // with priority 2 and quantity 5. With FirstMatch set, priority decides and the first
            // line sorts earlier. Without it, quantity decides and the first line sorts later.
            if (FirstMatch)
            {
                compResult = _x._prioritet - _y._prioritet;
                if (compResult != 0) return compResult;

                // Quantities are compared with relational operators rather than subtraction. Equal
                // quantities fall through to the next step.
                if (_x._Qty > _y._Qty) return 1;
                if (_x._Qty < _y._Qty) return -1;
            }
            else
            {
                if (_x._Qty > _y._Qty) return 1;
                if (_x._Qty < _y._Qty) return -1;

                // When quantity is compared first, priority only breaks ties between equal
                // quantities.
                compResult = _x._prioritet - _y._prioritet;
                if (compResult != 0) return compResult;
            }

            // RowId is the final tie-breaker, so two distinct rows never compare equal and the
            // sort order is repeatable.
            return _x._RowId - _y._RowId;
        }

        public int Compare(object _x, object _y)
        {
            // Casts both arguments. An object that is not an InvPriceListLine throws
            // InvalidCastException. A null passes the cast but then fails on field access in the
            // typed Compare.
            return Compare((InvPriceListLine)_x, (InvPriceListLine)_y);
        }
    }
}
