/*
 * Client-side row types for posted inventory transactions: read-only line views for debtor
 * invoices, creditor invoices and posted production, plus a project variant, each returning a
 * fixed __DCType number. InvTransInvoice turns stored fields into display values, derives cartons,
 * weight and volume from the line's item when nothing is stored, and works out invoice price and
 * VAT. SetValues fills those stored fields from an InvItem and adds them into the invoice header's
 * totals, after which the derived getters return the stored numbers. The Ref properties load a
 * per-company row cache once and then look lines up in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using Torlatec.Common.Utility;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Attributes;
using Torlatec.API.Service;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    #region InvTrans
    /// <summary>
    /// Rows can be updated through the client table but never inserted or deleted, and Backup is
    /// off; __DCType is the fixed value 10.
    /// </summary>
    [ClientTable(LabelKey = "ItemConsumptionProject", CanDelete = false, CanUpdate = true, CanInsert = false, Backup = false)]
    public class InvTransProject : InvTransClient
    {
        public override byte __DCType() { return 10; }
    }
    [ClientTable(LabelKey = "DebtorInvoiceLines", CanDelete = false, CanUpdate = true, CanInsert = false, Backup = false)]
    public class DebtorInvoiceLines : InvTransInvoice, ITableFieldData
    {
        public override byte __DCType() { return 1; }
        public override Type BaseEntityType() { return typeof(DebtorInvTrans); }

        [Reporting]
        public DebtorInvoiceClient InvoiceRef
        {
            get
            {
                // Resolves only for movement type 1 with a nonzero invoice row id. On first use
                // the company's invoices are loaded into one IRowIdCache, blocking the caller
                // until the query ends, and kept on the Company so later lines reuse it. Without a
                // global session nothing is cached and null comes back, so the next read tries the
                // load again.
                if (_InvoiceRowId != 0 && _MovementType == 1)
                {
                    var comp = Company.Get(_CompanyId);
                    if (comp != null)
                    {
                        var cache = comp.DebtorInvoices;
                        if (cache == null)
                        {
                            if (Session.GlobalSession == null) return null;
                            cache = new IRowIdCache<DebtorInvoiceClient>();
                            cache.Load(new QueryAPI(Session.GlobalSession, comp)).GetAwaiter().GetResult();
                            comp.DebtorInvoices = cache;
                        }
                        return cache.Get(_InvoiceRowId);
                    }
                }
                return null;
            }
        }
    }
    [ClientTable(LabelKey = "CreditorInvoiceLines", CanDelete = false, CanUpdate = true, CanInsert = false, Backup = false)]
    public class CreditorInvoiceLines : InvTransInvoice, ITableFieldData
    {
        public override byte __DCType() { return 2; }
        public override Type BaseEntityType() { return typeof(CreditorInvTrans); }

        [Reporting]
        public CreditorInvoiceClient InvoiceRef
        {
            get
            {
                // Same lookup as DebtorInvoiceLines.InvoiceRef, but for movement type 2 and the
                // company's creditor invoice cache.
                if (_InvoiceRowId != 0 && _MovementType == 2)
                {
                    var comp = Company.Get(_CompanyId);
                    if (comp != null)
                    {
                        var cache = comp.CreditorInvoices;
                        if (cache == null)
                        {
                            if (Session.GlobalSession == null) return null;
                            cache = new IRowIdCache<CreditorInvoiceClient>();
                            cache.Load(new QueryAPI(Session.GlobalSession, comp)).GetAwaiter().GetResult();
                            comp.CreditorInvoices = cache;
                        }
                        return cache.Get(_InvoiceRowId);
                    }
                }
                return null;
            }
        }
    }
    [ClientTable(LabelKey = "ProductionPostedLines", CanDelete = false, CanUpdate = true, CanInsert = false, Backup = false)]
    public class ProductionPostedTransClient : InvTransInvoice, ITableFieldData
    {
        public override byte __DCType() { return 8; }
        public override Type BaseEntityType() { return typeof(ProductionPostedTrans); }

        [Reporting]
        public ProductionPostedClient ProductionPostedRef
        {
            get
            {
                // Keyed by _LineNumber rather than an invoice row id, and only for movement type
                // 8; the cache is loaded and kept on the Company like the invoice caches.
                if (_LineNumber != 0 && _MovementType == 8)
                {
                    var comp = Company.Get(_CompanyId);
                    if (comp != null)
                    {
                        var cache = comp.ProductionsPosted;
                        if (cache == null)
                        {
                            if (Session.GlobalSession == null) return null;
                            cache = new IRowIdCache<ProductionPostedClient>();
                            cache.Load(new QueryAPI(Session.GlobalSession, comp)).GetAwaiter().GetResult();
                            comp.ProductionsPosted = cache;
                        }
                        return cache.Get(_LineNumber);
                    }
                }
                return null;
            }
        }
    }

    public class InvTransInvoice : InvTransClient
    {
        public double _VatPct;
        /// <summary>
        /// Decimals shown by FormattedInvoiceQty; the constructor sets 2 and SetValues copies the
        /// item's value.
        /// </summary>
        public byte _Decimals;
        public byte _SerialOrBatch;
        public DocumentHelper _docHelper;
        /// <summary>
        /// Filled by SetValues; while one is zero the matching getter computes it from the item
        /// instead.
        /// </summary>
        public double _Cartons, _Weight, _Volume;

        /// <summary>
        /// Movement types 1, 2 and 8 come back as themselves and every other value above 2 becomes
        /// 0, so 5 gives 0.
        /// </summary>
        public override byte __DCType() { return (_MovementType > 2 && _MovementType != 8) ? (byte)0 : (byte)_MovementType; }
        public InvTransInvoice()
        {
            _Decimals = 2;
        }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Cartons", ResourceType = typeof(DCOrderText))]
        public double Cartons
        {
            get
            {
                // A nonzero stored value wins; a stored zero falls through to a computed value,
                // and 0 is returned when quantity or item is absent. The test is on _Qty, but the
                // result scales with InvoiceQty.
                if (_Cartons != 0)
                    return _Cartons;
                if (_Qty != 0d)
                {
                    var item = itm;
                    if (item != null)
                    {
                        // An InvItem gives a per-unit figure times InvoiceQty; any other item is
                        // read by property name and its integer scaled by 1000, so 2500 with
                        // InvoiceQty 4 gives 10.
                        var inv = item as InvItem;
                        if (inv != null) 
                            return inv._Cartons * InvoiceQty;
                        var value = ClientHelper.GetProperty(item, "Cartons");
                        if (value != null)
                            return (Convert.ToInt32(value)) / 1000.0d * InvoiceQty;
                    }
                }
                return 0d;
            }
        }
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Weight", ResourceType = typeof(InventoryText))]
        public double Weight
        {
            get
            {
                if (_Weight != 0)
                    return _Weight;
                if (_Qty != 0d)
                {
                    var item = itm;
                    if (item != null)
                    {
                        var inv = item as InvItem;
                        if (inv != null) 
                            return inv._Weight * InvoiceQty;
                        var value = ClientHelper.GetProperty(item, "Weight");
                        if (value != null)
                            return (Convert.ToInt32(value)) / 1000.0d * InvoiceQty;
                    }
                }
                return 0d;
            }
        }
        [Display(Name = "Volume", ResourceType = typeof(InventoryText))]
        public double Volume
        {
            get
            {
                if (_Volume != 0)
                    return _Volume;
                if (_Qty != 0d)
                {
                    var item = itm;
                    if (item != null)
                    {
                        var inv = item as InvItem;
                        if (inv != null) 
                            return inv._Volume * InvoiceQty;
                        // Divided by 100, not 1000, so 250 with InvoiceQty 2 gives 5.
                        var value = ClientHelper.GetProperty(item, "Volume");
                        if (value != null)
                            return (Convert.ToInt32(value)) / 100.0d * InvoiceQty;
                    }
                }
                return 0d;
            }
        }
        [Display(Name = "VatPct", ResourceType = typeof(DCInvoiceText))]
        public double VatPct
        {
            get { return _VatPct; }
        }
        [Display(Name = "PhotoBuffer", ResourceType = typeof(InventoryText))]
        public byte[] PhotoBuffer
        {
            get { return _docHelper?.LoadDocument(); }
        }
        [Display(Name = "PhotoUrl", ResourceType = typeof(InventoryText))]
        public string PhotoUrl
        {
            get { return _docHelper?.WebUrl; }
        }
        [Price]
        [Display(Name = "InvoicePrice", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double InvoicePrice
        {
            get
            {
                // A zero base price yields 0 even when a currency price exists. Otherwise the
                // currency price is used when _Currency is nonzero, plus the VAT part: _PriceCur
                // 80 and _PriceVatPart 20 give 100.
                if (_Price == 0)
                    return 0d;
                return (_Currency != 0 ? _PriceCur : _Price) + _PriceVatPart;
            }
        }
        [Display(Name = "VatAmount", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double VatAmount
        {
            get
            {
                // With a VAT part in the price, VAT is InvoiceTotal minus InvoiceNetAmount;
                // otherwise InvoiceTotal times the percentage, so 200 at 25 gives 50 before
                // GLVat.Round, which also gets whether bit 128 of _Flags is set.
                if (_VatPct == 0d)
                    return 0d;
                if (_PriceVatPart != 0)
                    return InvoiceTotal - InvoiceNetAmount;
                return GLVat.Round(InvoiceTotal * _VatPct / 100d, (this._Flags & 128) != 0);
            }
        }
        [Display(Name = "Qty", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string FormattedInvoiceQty
        {
            get
            {
                string formatStr;
                // Decimals 0 to 10 reuse fixed format strings; larger values build one such as
                // n12. InvoiceQty 3.5 with 3 decimals prints 3.500 in the current culture.
                switch (_Decimals)
                {
                    case 0: formatStr = "n0"; break;
                    case 1: formatStr = "n1"; break;
                    case 2: formatStr = "n2"; break;
                    case 3: formatStr = "n3"; break;
                    case 4: formatStr = "n4"; break;
                    case 5: formatStr = "n5"; break;
                    case 6: formatStr = "n6"; break;
                    case 7: formatStr = "n7"; break;
                    case 8: formatStr = "n8"; break;
                    case 9: formatStr = "n9"; break;
                    case 10: formatStr = "n10"; break;
                    default: formatStr = "n" + NumberConvert.ToString((int)_Decimals); break;
                }
                return InvoiceQty.ToString(formatStr);
            }
        }
        [Display(Name = "UseSerialBatch", ResourceType = typeof(InventoryText))]
        public string FormattedSerieBatchNumbers { get; set; }
        /// <summary>
        /// The setter ignores its value and only raises a change notification, so bindings re-read
        /// the getter.
        /// </summary>
        public bool HasNote { get { return !String.IsNullOrEmpty(_Note); } set { NotifyPropertyChanged("HasNote"); } }

        [StringLength(1000)]
        [Display(Name = "Note", ResourceType = typeof(DCOrderText))]
        public string Note { get { return _Note; } }
        [Display(Name = "ExpectedDate", ResourceType = typeof(InvTransText))]
        public DateTime? ExpectedDate { get { return ClientHelper.DateTestNull(_ExpectedDate); } }
        [Display(Name = "Remaining", ResourceType = typeof(InvTransText))]
        public double? Remaining { get { return ClientHelper.DoubleTestNull(_Remaining); } }
        [Display(Name = "QtyOrdered", ResourceType = typeof(InvTransText))]
        public double? QtyOrdered { get { return ClientHelper.DoubleTestNull(_QtyOrdered); } }
        [Display(Name = "QtyInvoiced", ResourceType = typeof(InvTransText))]
        public double? QtyInvoiced { get { return ClientHelper.DoubleTestNull(_QtyInvoiced); } }
        [Display(Name = "YourItemNumber", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string YourItemNumber { get { return _UserItemNumber; } }
        [Display(Name = "OurItemNumber", ResourceType = typeof(InvTransText))]
        public string OurItemNumber { get { return _Item; } }

        /// <summary>
        /// A null item changes nothing. Unit, text and item number are filled only when unset;
        /// decimals and the serial/batch flag are always overwritten. Unless the line is an
        /// invisible BOM line, cartons, weight and volume become per-unit figure times InvoiceQty
        /// and are added to InvHeader's totals, so InvHeader must then be non-null and calling this
        /// twice for a line counts it twice.
        /// </summary>
        public void SetValues(InvItem rec, DCInvoiceClient InvHeader)
        {
            if (rec == null)
                return;
            if ((byte)_Unit == 0)
                _Unit = rec._Unit;
            _Decimals = rec._Decimals;
            if (!_InvisibleBOM)
            {
                var qty = InvoiceQty;
                var newVal = rec._Cartons * qty;
                _Cartons = newVal;
                InvHeader._Cartons += newVal;
                newVal = rec._Weight * qty;
                _Weight = newVal;
                InvHeader._Weight += newVal;
                newVal = rec._Volume * qty;
                _Volume = newVal;
                InvHeader._Volume += newVal;
            }
            _SerialOrBatch = (byte)rec._SerialOrBatch;
            if (_Text == null)
                _Text = rec._Name;
            if (Item == null)
                _Item = rec._Item;
        }

        public static string PrepareSerieBatchNumbers(List<string> serieBatchNumbers, Localization locOb, int serialOrBatch)
        {
            // An empty list gives null and a null list throws. A serialOrBatch of 2 picks the
            // batch label, any other value the serial label; each number then follows on its own
            // line after the label and colon.
            int count = serieBatchNumbers.Count;
            if (count == 0)
                return null;
            var strBuilder = StringBuilderReuse.Create();
            strBuilder.Append(locOb.Lookup(serialOrBatch == 2 ? "BatchNumber" : "SerialNumber")).Append(": ");
            foreach (var rec in serieBatchNumbers)
                strBuilder.AppendLine().Append(rec);
            return strBuilder.ToStringAndRelease();
        }
    }
    #endregion
}
