/*
 * Abstract order header shared by order kinds that subclasses pick through __DCType. It holds
 * account, delivery, invoicing, project, production, dimension and user-defined fields. SetMaster
 * and CopyFrom fill a new header from a parent record or an invoice, and the bound properties wrap
 * the raw fields and raise PropertyChanged. saveFields and loadFields convert the header to and
 * from a versioned stream: a bitmask of present fields comes first, then the fields in one fixed
 * order that the two methods must keep identical. User fields are kept as packed bytes in
 * _CustomFields or as a TableFieldDataRow built from them on first use, and the accessors choose
 * between the two.
 */
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using System;
using System.Collections.Generic;
using Strings = Torlatec.ClientTools.Localization;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System.ComponentModel;
using Torlatec.ClientTools.DataModel;
using Newtonsoft.Json;

#nullable enable

namespace Torlatec.DataModel
{
    /// <summary>
    /// Subclasses override __DCType to give the order kind. That code picks the user-field table
    /// through OrderClassId, the creditor or debtor key types in loadFields, and the type-specific
    /// branches of SetMaster. This base returns 0, which ClassId maps to 71 and OrderClassId maps
    /// to 0.
    /// </summary>
    [Serializable]
    public abstract class DCOrder : TorlatecStreamableEntity, ITableFieldData, IRowId, Torlatec.Script.parser.ObjectWithUserDefinedFields
    {
        /// <summary>
        /// Built user-field row. It stays null until UserField, SetUserFields or loadFields
        /// supplies one. While it is non-null it takes precedence over _CustomFields in every
        /// getter, every setter and saveFields.
        /// </summary>
        TableFieldDataRow? userFields;
        /// <summary>
        /// Company of the record. SetMaster, CopyFrom, loadFields and saveFields assign it
        /// directly, while the CompanyId setter only fills it when it is still 0. The user-field
        /// table lookups and the name and reference properties all read it, so it must be set
        /// before UserField is first used.
        /// </summary>
        int _CompanyId;
        /// <summary>
        /// Row identity. Equals and GetHashCode compare it, and loadFields uses it to find the
        /// cached copy of the same record. An unsaved header has 0.
        /// </summary>
        int _RowId;
        /// <summary>
        /// Account key. loadFields reads it as a creditor key when __DCType is 2 and as a debtor
        /// key otherwise. saveFields writes it unconditionally, without a presence bit.
        /// </summary>
        public string _DCAccount;
        public string _Group;
        public int _OrderNumber;
        public int _LastPackNote;
        public int _RelatedOrder;
        /// <summary>
        /// Held as a string. Streams older than version 15 store it as a number, so loadFields
        /// turns that number back into a string through NumberConvert.ToStringNull.
        /// </summary>
        public string _VoidInvoice;
        public double _EndDiscountPct;
        public double _OrderTotal;
        public double _TotalQty;
        public double _CostValue;
        public double _SalesValue;
        public double _ProjectTotal;
        public double _ProjectCost;
        public double _ProjectRevenueWork;
        public double _ProjectRevenueItem;
        public double _ProjectRevenueOutlay;
        /// <summary>
        /// A value of 0 means no currency. In that case saveFields writes neither the currency byte
        /// nor the exchange rate, and ExchangeSymbol returns null.
        /// </summary>
        public Currencies _Currency;
        public int _Lines;
        public string _DeliveryName;
        public string _DeliveryAddress1;
        public string _DeliveryAddress2;
        public string _DeliveryAddress3;
        public string _DeliveryZipCode;
        public string _DeliveryCity;
        public CountryCode _DeliveryCountry;
        public string _YourRef;
        public string _Requisition;
        public string _ContactName;
        public string _CustomsNo;
        public string _PostingText;
        public string _OurRef;
        public string _Remark;
        public string _Payment;
        public string _TransType;
        public string _Shipment;
        public string _DeliveryTerm;
        /// <summary>
        /// Packed booleans exposed by the _DeleteLines through _DeliveryDateConfirmed properties,
        /// one bit each from 1 to 64. saveFields and loadFields always stream the whole byte.
        /// </summary>
        public byte _Flags;
        /// <summary>
        /// Holds either a pure date (zero time of day) or a timestamp. Created and CreatedTime
        /// convert the timestamp to local time only in the second case.
        /// </summary>
        public DateTime _Created;
        public DateTime _UpdatedAt;
        public DateTime _DeliveryDate;
        public DateTime _DueDate;
        public DateTime _LastInvoice;
        public DateTime _NextInvoice;
        public DateTime _InvoiceDate;
        public DateTime _CashDiscountDate;
        public DateTime _PackNotePrinted;
        public DateTime _ConfirmPrinted;
        public DateTime _SubscriptionEnded;
        public DateTime _PicklistPrinted;
        public DateTime _ApprovedDate;
        public DateTime _Expire;
        public RecurringMethod _InvoiceInterval;
        public int _DocumentRef;
        public int _Offer;
        public string _InvoiceNumber;
        public double _InvoiceAmount;
        public double _CachDiscount;
        public double _EnteredVatAmount;
        public PaymentTypes _PaymentMethod;
        public string _PaymentId;
        public string _ReferenceNumber;
        public string _BatchNumber;
        public string _InvoiceAccount;
        public string _PriceList;
        public int _Prospect;
        public int _ContactRef;
        public string _Employee;
        public string _PrCategory;
        public string _Project;
        public string _PostingAccount;
        public string _LayoutGroup;
        public string _Approver;
        public string _Installation;
        public string _Split;
        public string _Vat;
        public string _Task;
        public string _WorkSpace;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _ProdItem;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public double _ProdQty;
        public double _ProducedQty;
        public double _Weight;
        public double _Volume;
        public double _Cartons;
        /// <summary>
        /// Marking id copied from an order line in SetMaster. It is streamed only from version 12
        /// on.
        /// </summary>
        internal long _OrderRefLine;
        public double _ExchangeRate;
        public string _Warehouse;
        public string _Location;
        /// <summary>
        /// Streamed only when a production item is present, because saveFields ties its presence
        /// bit to the production-item bit.
        /// </summary>
        public StorageRegister _Storage;
        /// <summary>
        /// Packed user-field bytes as read from the stream or copied from an invoice. UserField
        /// builds the row from them on demand.
        /// </summary>
        byte[]? _CustomFields;
        /// <summary>
        /// Exposed read-only through TaskSource.
        /// </summary>
        public object? taskSource;
        /// <summary>
        /// Slot array behind setRef and getRef, created on the first store. The collection
        /// properties use slots 0 to 3.
        /// </summary>
        object?[]? refs;

        /// <summary>
        /// Returns true as soon as any of the account, prospect, production item or project has a
        /// value as judged by Streaming.HasValue. It returns false only when none of the four has
        /// one.
        /// </summary>
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_DCAccount) || Streaming.HasValue(_Prospect) || Streaming.HasValue(_ProdItem) || Streaming.HasValue(_Project);
        }

        /// <summary>
        /// Fills header defaults from the record the new order is created under. The master's
        /// runtime type is tested in a fixed order: account, project, contact, then a type-specific
        /// branch for order type 3 or 4. The first match wins, so a master matching an earlier test
        /// never reaches the later branches. For a master of any other type only the company and
        /// creation time change.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity? MasterEntity)
        {
            // With no master nothing changes, not even the company id.
            if (MasterEntity == null)
                return;

            // The company comes from the master, and _Created is cleared so the header counts as
            // not yet created.
            _CompanyId = MasterEntity.CompanyId;
            _Created = DateTime.MinValue;

            // An account master overwrites currency, discount, layout group, price list, payment,
            // delivery and all five dimensions unconditionally, including with nulls.
            var debtor = MasterEntity as DCAccount;
            if (debtor != null)
            {
                _DCAccount = debtor._Account;
                _Currency = debtor._Currency;
                _EndDiscountPct = debtor._EndDiscountPct;
                _LayoutGroup = debtor._LayoutGroup;
                _PriceList = debtor._PriceList;
                _Employee = debtor._Employee;
                _PostingAccount = debtor._PostingAccount;
                _Payment = debtor._Payment;
                _Shipment = debtor._Shipment;
                _DeliveryTerm = debtor._DeliveryTerm;
                _DeliveryName = debtor._DeliveryName;
                _PaymentMethod = debtor._PaymentMethod;
                _InvoiceAccount = debtor._InvoiceAccount;
                _Dim1 = debtor._Dim1;
                _Dim2 = debtor._Dim2;
                _Dim3 = debtor._Dim3;
                _Dim4 = debtor._Dim4;
                _Dim5 = debtor._Dim5;
            }
            else
            {
                // A project master links the order to the project and copies its references and
                // currency. Its person in charge becomes the order's employee.
                var project = MasterEntity as Project;
                if (project != null)
                {
                    _DCAccount = project._DCAccount;
                    _Project = project._Number;
                    _Installation = project._Installation;
                    _Currency = project._Currency;
                    _YourRef = project._YourRef;
                    _OurRef = project._OurRef;
                    _Remark = project._Description;
                    _Requisition = project._Requisition;
                    _EndDiscountPct = project._EndDiscountPct;
                    _Employee = project._PersonInCharge;
                    // Each project dimension and the payment term are copied only when the project
                    // has one, so values already on the header survive a project with blanks.
                    if (project._Dim1 != null)
                        _Dim1 = project._Dim1;
                    if (project._Dim2 != null)
                        _Dim2 = project._Dim2;
                    if (project._Dim3 != null)
                        _Dim3 = project._Dim3;
                    if (project._Dim4 != null)
                        _Dim4 = project._Dim4;
                    if (project._Dim5 != null)
                        _Dim5 = project._Dim5;
                    if (project._Payment != null)
                        _Payment = project._Payment;
                }
                else
                {
                    // A contact master sets only the account and the contact row id. Everything
                    // else on the header stays as it was.
                    var cont = MasterEntity as Contact;
                    if (cont != null)
                    {
                        _DCAccount = cont._DCAccount;
                        _ContactRef = cont.RowId;
                    }
                    else if (__DCType() == 3)
                    {
                        // Reached only when __DCType is 3. A prospect master fills currency,
                        // pricing, employee and dimensions and returns at once, so the follow-up
                        // test below is skipped.
                        var prospect = MasterEntity as CrmProspect;
                        if (prospect != null)
                        {
                            _Prospect = prospect.RowId;
                            _Currency = prospect._Currency;
                            _EndDiscountPct = prospect._EndDiscountPct;
                            _LayoutGroup = prospect._LayoutGroup;
                            _PriceList = prospect._PriceList;
                            _Employee = prospect._Employee;
                            _Dim1 = prospect._Dim1;
                            _Dim2 = prospect._Dim2;
                            _Dim3 = prospect._Dim3;
                            _Dim4 = prospect._Dim4;
                            _Dim5 = prospect._Dim5;
                            // The early return keeps the prospect result final and stops the
                            // follow-up check from running.
                            return;
                        }
                        // A follow-up sets the account only when its member type is Debtor; any
                        // other member type leaves the account untouched.
                        var follow = MasterEntity as CrmFollowUp;
                        if (follow != null && follow._DCType == CrmCampaignMemberType.Debtor)
                            _DCAccount = follow._Account;
                    }
                    else if (__DCType() == 4)
                    {
                        // Reached only when __DCType is 4. An item master supplies production
                        // item, warehouse, location and dimensions.
                        var purch = MasterEntity as InvItem;
                        if (purch != null)
                        {
                            _Warehouse = purch._Warehouse;
                            _Location = purch._Location;
                            _ProdItem = purch._Item;
                            _Dim1 = purch._Dim1;
                            _Dim2 = purch._Dim2;
                            _Dim3 = purch._Dim3;
                            _Dim4 = purch._Dim4;
                            _Dim5 = purch._Dim5;
                            // The quantity is raised to the purchase minimum, but only when a
                            // purchase quantity is set. For example, PurchaseQty 5 with
                            // PurchaseMin 12 gives 12. A PurchaseQty of 0 leaves _ProdQty as it
                            // was, whatever the minimum is.
                            if (purch._PurchaseQty != 0d)
                                this._ProdQty = Math.Max(purch._PurchaseQty, purch._PurchaseMin);
                        }
                        else
                        {
                            // An order-line master copies the line's item, variants, quantity and
                            // dimensions, and links back to the line through _OrderRefLine.
                            var prodline = MasterEntity as DCOrderLine;
                            if (prodline != null)
                            {
                                _Warehouse = prodline._Warehouse;
                                _Location = prodline._Location;
                                _ProdItem = prodline._Item;
                                _Variant1 = prodline._Variant1;
                                _Variant2 = prodline._Variant2;
                                _Variant3 = prodline._Variant3;
                                _Variant4 = prodline._Variant4;
                                _Variant5 = prodline._Variant5;
                                _ProdQty = prodline._Qty;
                                // The line's date is used when it is set; otherwise the line's
                                // expected date is taken.
                                _DeliveryDate = prodline._Date != DateTime.MinValue ? prodline._Date : prodline._ExpectedDate;
                                _Dim1 = prodline._Dim1;
                                _Dim2 = prodline._Dim2;
                                _Dim3 = prodline._Dim3;
                                _Dim4 = prodline._Dim4;
                                _Dim5 = prodline._Dim5;
                                _OrderRefLine = prodline._MarkingId;
                            }
                            else
                            {
                                // Another order as master copies its references, delivery date,
                                // dimensions and workspace. _RelatedOrder keeps that order's
                                // number so the two stay linked.
                                var order = MasterEntity as DCOrder;
                                if (order != null)
                                {
                                    _DCAccount = order._DCAccount;
                                    _YourRef = order._YourRef;
                                    _OurRef = order._OurRef;
                                    _Remark = order._Remark;
                                    _DeliveryDate = order._DeliveryDate;
                                    _Requisition = order._Requisition;
                                    _RelatedOrder = order._OrderNumber;
                                    _Dim1 = order._Dim1;
                                    _Dim2 = order._Dim2;
                                    _Dim3 = order._Dim3;
                                    _Dim4 = order._Dim4;
                                    _Dim5 = order._Dim5;
                                    _WorkSpace = order._WorkSpace;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Bit 1 marks attached notes and bit 2 marks attached documents. loadFields rebuilds it
        /// from Set3, and saveFields writes it back from version 15 on.
        /// </summary>
        byte AttachmentFlags;

        /// <summary>
        /// The setter clears the bit first and then ORs the new value, so the other bit is
        /// untouched. For example, flags 2 with HasNotes set to true gives 3.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); } }

        /// <summary>
        /// Each of these setters masks out its own bit of _Flags before OR-ing the new value.
        /// Starting from the constructor's 3, setting _Approved to true gives (3 &amp; ~8) | 8 =
        /// 11, and then clearing _DeleteOrder gives (11 &amp; ~2) = 9.
        /// </summary>
        public bool _DeleteLines { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
        public bool _DeleteOrder { get { return (_Flags & 2) != 0; } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }
        public bool _PricesInclVat { get { return (_Flags & 4) != 0; } set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); } }
        public bool _Approved { get { return (_Flags & 8) != 0; } set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); } }
        public bool _NoItemUpdate { get { return (_Flags & 16) != 0; } set { _Flags = (byte)((_Flags & ~16) | (value ? 16 : 0)); } }
        public bool _DeliveryIsInvoiceAddress { get { return (_Flags & 32) != 0; } set { _Flags = (byte)((_Flags & ~32) | (value ? 32 : 0)); } }
        public bool _DeliveryDateConfirmed { get { return (_Flags & 64) != 0; } set { _Flags = (byte)((_Flags & ~64) | (value ? 64 : 0)); } }

        // Masks that DCInvoice shares with the order: the same bits as above, and the two
        // send-error bits above the low byte of the invoice flags, next to ONFLAG's.
        public const int PricesInclVatFlag = 4;
        public const int DeliveryInvoiceAdd = 32;
        public const int Error_Email = 512;
        public const int Error_Oio = 1024;

        /// <summary>
        /// Casts the subclass's type code to OrderType, so the value follows __DCType.
        /// </summary>
        public OrderType Ordertype { get { return (OrderType)__DCType(); } }

        /// <summary>
        /// Two orders are equal when their row ids match, provided either one is saved (row id not
        /// 0). Two unsaved orders are equal only when they are the same instance. Anything that is
        /// not a DCOrder compares as unequal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var order = obj as DCOrder;
            if (order != null) {
                // If just one side is saved, the row ids differ and the result is false.
                if (order._RowId != 0 || _RowId != 0)
                    return _RowId == order._RowId;
            }
            // Both ids are 0 here, or obj was not an order, in which case order is null and the
            // test fails.
            return (object)this == (object)order;
        }

        /// <summary>
        /// The hash is the row id, which matches Equals for saved orders. Every unsaved order
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Overridden by each concrete order type. Its result drives class ids, user-field tables,
        /// key types in loadFields and the type-specific branches of SetMaster.
        /// </summary>
        public virtual byte __DCType() { return _DCType; }
        const byte _DCType = (byte)0;

        /// <summary>
        /// Maps the client API version to the stream format version that saveFields should write.
        /// Below 64 gives 11, 64 to 79 gives 12, 80 and 81 give 13, 82 and 83 give 14, and 84 or
        /// higher gives 15. For example, 81 passes the tests against 84 and 82, fails the one
        /// against 80, and returns 13.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
            {
                if (ClientAPIVersion < 82)
                {
                    if (ClientAPIVersion < 80)
                    {
                        if (ClientAPIVersion < 64)
                        {
                            return 11;
                        }
                        return 12;
                    }
                    return 13;
                }
                return 14;
            }
            return 15;
        }

        /// <summary>
        /// Class id for the order type. Types 1 and 8 give 71, 2 and 9 give 72, 3 gives 73, 4 gives
        /// 205 and 6 gives 203. Any other code, including this base's 0, falls back to 71.
        /// </summary>
        public int ClassId()
        {
            switch (__DCType())
            {
                case 1: return 71;
                case 2: return 72;
                case 3: return 73;
                case 4: return 205;
                case 6: return 203;
                case 8: return 71;
                case 9: return 72;
                default: return 71;
            }
        }

        /// <summary>
        /// Class id used to pick the user-field table. Types 1, 3, 6, 8 and 12 share 71, types 2
        /// and 9 give 72, and type 4 gives 205. Any other code returns 0.
        /// </summary>
        public static int OrderClassId(byte DCType)
        {
            switch (DCType)
            {
                case 1:
                case 3: return 71;
                case 2: return 72;
                case 4: return 205;
                case 6: return 71;
                case 8: return 71;
                case 9: return 72;
                case 12: return 71;
                default: return 0;
            }
        }

        /// <summary>
        /// Writes the header in the layout loadFields expects. First come row id and order number,
        /// then the Set1 mask, then Set3 when it is non-zero, and then each present field in a
        /// fixed order. A bit is set only when the field has a value and SaveVersion supports it,
        /// and every write below is guarded by the same bit. Reordering any write, or adding one
        /// without the matching read, corrupts every field after it.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Row id and order number always lead, because loadFields reads the row id first to
            // find the cached record.
            w.writeNum(_RowId);
            w.writeNum(_OrderNumber);

            // Set1 is a 64-bit presence mask and Set3 is a 32-bit overflow mask. Bit 64 of Set1
            // tells the reader whether Set3 follows.
            long Set1 = 0L;
            int Set3 = 0;

            // A string field is flagged when it is non-null, so an empty string is still written.
            if (_YourRef != null)
                Set1 |= 1L;
            if (_OurRef != null)
                Set1 |= 2L;
            if (_Remark != null)
                Set1 |= 4L;
            if (_DeliveryAddress1 != null)
                Set1 |= 8L;
            if (_DeliveryAddress2 != null)
                Set1 |= 16L;
            if (_DeliveryAddress3 != null)
                Set1 |= 32L;
            if (_TransType != null)
                Set1 |= 256L;
            if (_VoidInvoice != null)
                Set1 |= 512L;
            // Numbers and dates go through Streaming.HasValue instead of a null test, so the
            // default value of such a field is left out of the stream.
            if (Streaming.HasValue(_EndDiscountPct))
                Set1 |= 1024L;
            // Enum fields are flagged only when they differ from 0. loadFields restores its own
            // default when the bit is absent.
            if (_Currency != 0)
                Set1 |= 128L;
            if (_PaymentMethod != 0)
                Set1 |= 2048L;
            if (_DeliveryCountry != 0)
                Set1 |= 4294967296L;
            if (_InvoiceInterval != 0)
                Set1 |= 524288L;
            // The task bit is only considered under a project. A task without a project is never
            // written, and loadFields clears _Task in that case.
            if (_Project != null)
            {
                Set1 |= 4096L;
                if (_Task != null)
                    Set3 |= 4194304;
            }
            if (_PrCategory != null)
                Set1 |= 8192L;
            if (_Group != null)
                Set1 |= 16384L;
            if (Streaming.HasValue(_LastInvoice))
                Set1 |= 32768L;
            if (_Payment != null)
                Set1 |= 65536L;
            if (_Employee != null)
                Set1 |= 131072L;
            if (Streaming.HasValue(_NextInvoice))
                Set1 |= 262144L;
            if (Streaming.HasValue(_InvoiceDate))
                Set1 |= 1048576L;
            if (_InvoiceNumber != null)
                Set1 |= 2097152L;
            if (Streaming.HasValue(_InvoiceAmount))
                Set1 |= 4194304L;
            if (Streaming.HasValue(_PaymentId))
                Set1 |= 8388608L;
            if (Streaming.HasValue(_CachDiscount))
                Set1 |= 16777216L;
            if (Streaming.HasValue(_CashDiscountDate))
                Set1 |= 33554432L;
            if (Streaming.HasValue(_DeliveryDate))
                Set1 |= 67108864L;
            if (_PostingAccount != null)
                Set1 |= 134217728L;
            if (Streaming.HasValue(_DocumentRef))
                Set1 |= 268435456L;
            if (_DeliveryAddress1 != null)
                Set1 |= 536870912L;
            if (_DeliveryAddress2 != null)
                Set1 |= 1073741824L;
            if (_DeliveryAddress3 != null)
                Set1 |= 2147483648L;
            if (_Dim1 != null)
                Set1 |= 68719476736L;
            if (_Dim2 != null)
                Set1 |= 137438953472L;
            if (_Dim3 != null)
                Set1 |= 274877906944L;
            if (_Dim4 != null)
                Set1 |= 549755813888L;
            if (_Dim5 != null)
                Set1 |= 1099511627776L;
            if (Streaming.HasValue(_PackNotePrinted))
                Set1 |= 2199023255552L;
            if (Streaming.HasValue(_ConfirmPrinted))
                Set1 |= 4398046511104L;
            if (_Shipment != null)
                Set1 |= 8796093022208L;
            if (Streaming.HasValue(_Prospect))
                Set1 |= 17592186044416L;
            if (Streaming.HasValue(_SalesValue))
                Set1 |= 35184372088832L;
            if (_Requisition != null)
                Set1 |= 70368744177664L;
            if (Streaming.HasValue(_SubscriptionEnded))
                Set1 |= 140737488355328L;
            if (_LayoutGroup != null)
                Set1 |= 281474976710656L;
            if (_DeliveryName != null)
                Set1 |= 562949953421312L;
            if (_DeliveryZipCode != null)
                Set1 |= 1125899906842624L;
            if (_DeliveryCity != null)
                Set1 |= 2251799813685248L;
            if (_Approver != null)
                Set1 |= 4503599627370496L;
            if (Streaming.HasValue(_ContactRef))
                Set1 |= 9007199254740992L;
            if (_DeliveryTerm != null)
                Set1 |= 18014398509481984L;
            if (Streaming.HasValue(_UpdatedAt))
                Set1 |= 36028797018963968L;
            if (_PriceList != null)
                Set1 |= 72057594037927936L;
            if (_InvoiceAccount != null)
                Set1 |= 144115188075855872L;

            // These fields exist only from format 12 on, so an older SaveVersion leaves their bits
            // clear and the older reader never sees them.
            if (SaveVersion >= 12)
            {
                if (Streaming.HasValue(_RelatedOrder))
                    Set1 |= 288230376151711744L;
                if (_ProdItem != null)
                    Set1 |= 576460752303423488L;
                if (_Installation != null)
                    Set1 |= 8589934592L;
                if (Streaming.HasValue(_OrderRefLine))
                    Set1 |= 17179869184L;
                if (_ReferenceNumber != null)
                    Set1 |= 34359738368L;
                if (_BatchNumber != null)
                    Set3 |= 1;
                if (_Warehouse != null)
                    Set3 |= 2;
                if (Streaming.HasValue(_ProducedQty))
                    Set3 |= 32;
                // Storage depends on the production-item bit set just above. Without a production
                // item it is not written, and loadFields falls back to StorageRegister.None.
                if ((Set1 & 576460752303423488L) != 0 && _Storage != 0)
                    Set3 |= 4;
                if (_CustomsNo != null)
                    Set3 |= 8;
                // The exchange rate is written only inside the currency block, so it needs the
                // currency bit as well as a value of its own.
                if ((Set1 & 128L) != 0 && Streaming.HasValue(_ExchangeRate))
                    Set3 |= 16;
                if (Streaming.HasValue(_LastPackNote))
                    Set3 |= 64;
                if (Streaming.HasValue(_PicklistPrinted))
                    Set3 |= 128;
                if (Streaming.HasValue(_DueDate))
                    Set3 |= 256;
                // Project totals and costs share one bit. The three revenue figures get a second
                // bit that can only be set when the totals bit is.
                if (Streaming.HasValue(_ProjectTotal))
                {
                    Set3 |= 512;
                    if (Streaming.HasValue(_ProjectRevenueWork) || Streaming.HasValue(_ProjectRevenueItem) || Streaming.HasValue(_ProjectRevenueOutlay))
                        Set3 |= 1024;
                }
                // Variants are streamed only with a non-empty production item and at least one
                // variant set.
                if ((Set1 & 576460752303423488L) != 0)
                {
                    if (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null)
                    {
                        if (!string.IsNullOrEmpty(_ProdItem))
                            Set3 |= 2048;
                    }
                }
                // Entered VAT needs format 13 and the split template needs format 14, both checked
                // inside the format-12 block.
                if (Streaming.HasValue(_EnteredVatAmount) && SaveVersion >= 13)
                    Set3 |= 4096;
                if (_Split != null && SaveVersion >= 14)
                    Set3 |= 8192;
            }
            // Attachment flags, approval date, volume, cartons, weight, offer, VAT code, workspace
            // and posting text exist only from format 15 on.
            if (SaveVersion >= 15)
            {
                if (HasNotes)
                    Set3 |= 16384;
                if (HasDocs)
                    Set3 |= 32768;
                if (Streaming.HasValue(_ApprovedDate))
                    Set3 |= 65536;
                if (Streaming.HasValue(_Volume))
                    Set3 |= 131072;
                if (Streaming.HasValue(_Cartons))
                    Set3 |= 262144;
                if (Streaming.HasValue(_Weight))
                    Set3 |= 524288;
                if (Streaming.HasValue(_Offer))
                    Set3 |= 1048576;
                if (_Vat != null)
                    Set3 |= 2097152;
                if (_WorkSpace != null)
                    Set3 |= 8388608;
                if (_PostingText != null)
                    Set3 |= 16777216;
            }

            // Marks that Set3 follows Set1. When Set3 is 0 it is not written at all and the reader
            // leaves it at 0.
            if (Set3 != 0)
                Set1 |= 64L;

            w.writeNum(Set1);
            if (Set3 != 0)
                w.writeNum(Set3);

            // From format 15 the settlement reference is written as a string. Earlier formats take
            // a number from it through NumberConvert.GetOnlyNumbers, which matches the number
            // loadFields reads for those formats.
            if ((Set1 & 512L) != 0)
            {
                if (SaveVersion >= 15)
                    w.writeNotNullStr(_VoidInvoice);
                else
                    w.writeNum(NumberConvert.GetOnlyNumbers(_VoidInvoice));
            }
            if ((Set1 & 1L) != 0)
                w.writeNotNullStr(_YourRef);
            if ((Set1 & 2L) != 0)
                w.writeNotNullStr(_OurRef);
            if ((Set1 & 4L) != 0)
                w.writeNotNullStr(_Remark);
            if ((Set1 & 536870912L) != 0)
                w.writeNotNullStr(_DeliveryAddress1);
            if ((Set1 & 1073741824L) != 0)
                w.writeNotNullStr(_DeliveryAddress2);
            if ((Set1 & 2147483648L) != 0)
                w.writeNotNullStr(_DeliveryAddress3);
            if ((Set1 & 562949953421312L) != 0)
                w.writeNotNullStr(_DeliveryName);
            if ((Set1 & 1125899906842624L) != 0)
                w.writeNotNullStr(_DeliveryZipCode);
            if ((Set1 & 2251799813685248L) != 0)
                w.writeNotNullStr(_DeliveryCity);
            if ((Set1 & 70368744177664L) != 0)
                w.writeNotNullStr(_Requisition);
            // Flags and creation time have no presence bit and are always written at this
            // position.
            w.writeByte(_Flags);
            StreamingManager.writeSmallDateTime(_Created, w);
            if ((Set1 & 36028797018963968L) != 0)
                StreamingManager.writeSmallDateTime(_UpdatedAt, w);
            if ((Set1 & 288230376151711744L) != 0)
                w.writeNum(_RelatedOrder);
            if ((Set1 & 17179869184L) != 0)
                w.writeNum(_OrderRefLine);
            if ((Set1 & 34359738368L) != 0)
                w.writeNotNullStr(_ReferenceNumber);
            if ((Set3 & 1) != 0)
                w.writeNotNullStr(_BatchNumber);
            if ((Set3 & 8) != 0)
                w.writeNotNullStr(_CustomsNo);
            if ((Set3 & 64) != 0)
                Streaming.writeNum(_LastPackNote, w);
            if ((Set3 & 128) != 0)
                Streaming.writeSmallDate(_PicklistPrinted, w);
            if ((Set3 & 256) != 0)
                Streaming.writeSmallDate(_DueDate, w);
            // The currency byte comes first, followed by the exchange rate as a float, so the rate
            // keeps only single precision after a round trip.
            if ((Set1 & 128L) != 0)
            {
                w.writeByte((byte)_Currency);
                if ((Set3 & 16) != 0)
                    w.write((float)_ExchangeRate);
            }
            // Order total and cost value are always written, even when they are 0.
            Streaming.writeMoney(_OrderTotal, w);
            Streaming.writeMoney(_CostValue, w);
            if ((Set1 & 35184372088832L) != 0)
                Streaming.writeMoney(_SalesValue, w);
            if ((Set1 & 67108864L) != 0)
                Streaming.writeSmallDate(_DeliveryDate, w);
            if ((Set1 & 32768L) != 0)
                Streaming.writeSmallDate(_LastInvoice, w);
            if ((Set1 & 262144L) != 0)
                Streaming.writeSmallDate(_NextInvoice, w);
            if ((Set1 & 1048576L) != 0)
                Streaming.writeSmallDate(_InvoiceDate, w);
            // Same format split as the settlement reference: a string from format 15 on, and only
            // its numbers before that.
            if ((Set1 & 2097152L) != 0)
            {
                if (SaveVersion >= 15)
                    w.writeNotNullStr(_InvoiceNumber);
                else
                    w.writeNum(NumberConvert.GetOnlyNumbers(_InvoiceNumber));
            }
            if ((Set1 & 4194304L) != 0)
                Streaming.writeMoneyNotNull(_InvoiceAmount, w);
            if ((Set1 & 8388608L) != 0)
                w.writeNotNullStr(_PaymentId);
            if ((Set1 & 16777216L) != 0)
                Streaming.writeMoneyNotNull(_CachDiscount, w);
            if ((Set1 & 33554432L) != 0)
                Streaming.writeSmallDate(_CashDiscountDate, w);
            if ((Set1 & 140737488355328L) != 0)
                Streaming.writeSmallDate(_SubscriptionEnded, w);
            if ((Set1 & 1024L) != 0)
                Streaming.writeMoneyNotNull(_EndDiscountPct, w);
            if ((Set1 & 268435456L) != 0)
                w.writeNum(_DocumentRef);
            if ((Set3 & 1048576) != 0)
                w.writeNum(_Offer);
            if ((Set1 & 2199023255552L) != 0)
                StreamingManager.writeSmallDateTime(_PackNotePrinted, w);
            if ((Set1 & 4398046511104L) != 0)
                StreamingManager.writeSmallDateTime(_ConfirmPrinted, w);
            if ((Set3 & 65536) != 0)
                StreamingManager.writeSmallDateTime(_ApprovedDate, w);
            if ((Set1 & 17592186044416L) != 0)
                w.writeNum(_Prospect);
            if ((Set3 & 512) != 0)
            {
                Streaming.writeMoney(_ProjectTotal, w);
                Streaming.writeMoney(_ProjectCost, w);
            }
            if ((Set3 & 1024) != 0)
            {
                Streaming.writeMoney(_ProjectRevenueWork, w);
                Streaming.writeMoney(_ProjectRevenueItem, w);
                Streaming.writeMoney(_ProjectRevenueOutlay, w);
            }
            if ((Set3 & 4096) != 0)
                Streaming.writeMoneyNotNull(_EnteredVatAmount, w);
            if ((Set3 & 16777216) != 0)
                w.writeNotNullStr(_PostingText);
            if ((Set3 & 131072) != 0)
                Streaming.writeMoneyNotNull(_Volume, w);
            // Cartons and weight are stored as whole thousandths. For example, 2.5 cartons is
            // written as 2500, and loadFields divides by 1000 to get 2.5 back, so only three
            // decimals survive.
            if ((Set3 & 262144) != 0)
                w.writeNum(NumberConvert.ToLong(_Cartons * 1000d));
            if ((Set3 & 524288) != 0)
                w.writeNum(NumberConvert.ToLong(_Weight * 1000d));
            // The contact name travels only together with a contact reference. A name on an order
            // without a reference is dropped.
            if ((Set1 & 9007199254740992L) != 0)
            {
                Streaming.writeNum(_ContactRef, w);
                Streaming.writeString(_ContactName, w);
            }
            if ((Set1 & 4294967296L) != 0)
                w.writeByte((byte)_DeliveryCountry);

            // The account key is written with no presence bit, directly before the remaining key
            // fields.
            Streaming.writeString(_DCAccount, w);
            if ((Set1 & 16384L) != 0)
                w.writeNotNullStr(_Group);
            if ((Set1 & 72057594037927936L) != 0)
                w.writeNotNullStr(_PriceList);
            if ((Set1 & 144115188075855872L) != 0)
                w.writeNotNullStr(_InvoiceAccount);
            // Invoice interval and payment method are written as single bytes, which assumes their
            // enum values fit in a byte.
            if ((Set1 & 524288L) != 0)
                w.write((byte)_InvoiceInterval);
            if ((Set1 & 2048L) != 0)
                w.write((byte)_PaymentMethod);
            if ((Set1 & 65536L) != 0)
                w.writeNotNullStr(_Payment);
            if ((Set1 & 256L) != 0)
                w.writeNotNullStr(_TransType);
            if ((Set1 & 68719476736L) != 0)
                w.writeNotNullStr(_Dim1);
            if ((Set1 & 137438953472L) != 0)
                w.writeNotNullStr(_Dim2);
            if ((Set1 & 274877906944L) != 0)
                w.writeNotNullStr(_Dim3);
            if ((Set1 & 549755813888L) != 0)
                w.writeNotNullStr(_Dim4);
            if ((Set1 & 1099511627776L) != 0)
                w.writeNotNullStr(_Dim5);
            if ((Set1 & 131072L) != 0)
                w.writeNotNullStr(_Employee);
            if ((Set1 & 4096L) != 0)
            {
                w.writeNotNullStr(_Project);
                if ((Set3 & 4194304) != 0)
                    w.writeNotNullStr(_Task);
            }
            if ((Set1 & 8192L) != 0)
                w.writeNotNullStr(_PrCategory);
            if ((Set1 & 134217728L) != 0)
                w.writeNotNullStr(_PostingAccount);
            if ((Set1 & 8796093022208L) != 0)
                w.writeNotNullStr(_Shipment);
            if ((Set1 & 281474976710656L) != 0)
                w.writeNotNullStr(_LayoutGroup);
            if ((Set1 & 4503599627370496L) != 0)
                w.writeNotNullStr(_Approver);
            if ((Set1 & 18014398509481984L) != 0)
                w.writeNotNullStr(_DeliveryTerm);
            // The production item is followed by its quantity as a full double, and then, when bit
            // 2048 of Set3 is set, by the variant block.
            if ((Set1 & 576460752303423488L) != 0)
            {
                w.writeNotNullStr(_ProdItem);
                w.write(_ProdQty);
                if ((Set3 & 2048) != 0)
                {
                    // noVar is the number of the highest variant that is set, and every lower slot
                    // is written even when it is null. For example, with only Variant2 and
                    // Variant4 set, noVar is 4 and four strings follow, two of them null.
                    int noVar;
                    if (_Variant5 != null)
                        noVar = 5;
                    else if (_Variant4 != null)
                        noVar = 4;
                    else if (_Variant3 != null)
                        noVar = 3;
                    else if (_Variant2 != null)
                        noVar = 2;
                    else if (_Variant1 != null)
                        noVar = 1;
                    else
                        noVar = 0;
                    w.writeByte((byte)noVar);
                    // The nesting writes exactly noVar strings, which is what the reader expects
                    // after the count byte.
                    if (noVar >= 1)
                    {
                        Streaming.writeString(_Variant1, w);
                        if (noVar >= 2)
                        {
                            Streaming.writeString(_Variant2, w);
                            if (noVar >= 3)
                            {
                                Streaming.writeString(_Variant3, w);
                                if (noVar >= 4)
                                {
                                    Streaming.writeString(_Variant4, w);
                                    if (noVar >= 5)
                                        Streaming.writeString(_Variant5, w);
                                }
                            }
                        }
                    }
                }
            }
            if ((Set3 & 32) != 0)
                StreamingManager.writeDouble(_ProducedQty, w);
            if ((Set1 & 8589934592L) != 0)
                w.writeNotNullStr(_Installation);
            // The warehouse bit is set for any non-null warehouse. An empty key is written as a
            // single zero byte with no location, and loadFields reads the location only when the
            // warehouse key comes back non-null.
            if ((Set3 & 2) != 0)
            {
                if (!string.IsNullOrEmpty(_Warehouse))
                {
                    w.writeNotNullStr(_Warehouse);
                    Streaming.writeString(_Location, w);
                }
                else
                    w.writeByte0();
            }
            if ((Set3 & 8192) != 0)
                w.writeNotNullStr(_Split);
            if ((Set3 & 2097152) != 0)
                w.writeNotNullStr(_Vat);
            if ((Set3 & 8388608) != 0)
                w.writeNotNullStr(_WorkSpace);
            if ((Set3 & 4) != 0)
                w.writeByte((byte)_Storage);

            // Total quantity and line count close the fixed part, from format 12 on.
            if (SaveVersion >= 12)
            {
                StreamingManager.writeMoney(_TotalQty, w);
                StreamingManager.writeNum(_Lines, w);
            }

            // The company is taken from the writer before the user-field definitions are looked
            // up, because UserFieldDef depends on it.
            _CompanyId = w.CompanyId;
            // A built user-field row is packed again so that edits made through it are saved. The
            // packed buffer is released right after it is copied into the stream. Without a row
            // the raw bytes are passed through unchanged.
            if (userFields != null)
            {
                var b = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (b != null)
                {
                    w.writeBytes(b);
                    b.Release();
                }
                else
                    w.writeByte0();
            }
            else Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Reads a header written by saveFields in format 11 to 15 and overwrites this instance in
        /// place. Because the instance may already hold data, every optional field is either reset
        /// here or set in the else branch of its read. The reads follow saveFields' order exactly.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any other format version is handed to VersionException.Exit.
            if (SavedWithVersion < 11 || SavedWithVersion > 15)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // The cached record with the same row id, or this instance when none is cached. Its
            // string values are passed to the string reads, and its custom-field bytes decide
            // whether the built user-field row can be reused.
            var basedOn = (DCOrder?)Company.GetRecordFromCache(_CompanyId, ((TorlatecBaseEntity)this).BaseEntityType(), _RowId) ?? this;
            // Fields read without an else branch are cleared first, so values left over from an
            // earlier load do not survive when their bit is absent.
            AttachmentFlags = 0;
            _RelatedOrder = 0;
            _OrderRefLine = 0;
            _LastPackNote = 0;
            _ProjectTotal = 0;
            _ProjectCost = 0;
            _ProjectRevenueWork = 0;
            _ProjectRevenueItem = 0;
            _ProjectRevenueOutlay = 0;
            _SalesValue = 0;
            _CachDiscount = 0;
            _ProducedQty = 0;
            _EndDiscountPct = 0;
            _DocumentRef = 0;
            _Offer = 0;
            _InvoiceAmount = 0;
            _EnteredVatAmount = 0;
            _UpdatedAt = DateTime.MinValue;
            _DeliveryDate = DateTime.MinValue;
            _LastInvoice = DateTime.MinValue;
            _NextInvoice = DateTime.MinValue;
            _InvoiceDate = DateTime.MinValue;
            _PicklistPrinted = DateTime.MinValue;
            _SubscriptionEnded = DateTime.MinValue;
            _CashDiscountDate = DateTime.MinValue;
            _DueDate = DateTime.MinValue;
            _Currency = 0;
            _ExchangeRate = 0;
            _Prospect = 0;
            _PackNotePrinted = DateTime.MinValue;
            _ConfirmPrinted = DateTime.MinValue;
            _ApprovedDate = DateTime.MinValue;

            _OrderNumber = (int)r.readNum();
            int Set3 = 0;
            var Set1 = r.readNum();
            // Set3 is present only when bit 64 of Set1 is set. The two attachment bits are copied
            // out of it straight away.
            if ((Set1 & 64L) != 0)
            {
                Set3 = (int)r.readNum();
                if ((Set3 & 16384) != 0)
                    AttachmentFlags = 1;
                if ((Set3 & 32768) != 0)
                    AttachmentFlags |= 2;
            }

            if ((Set1 & 512L) != 0)
            {
                if (SavedWithVersion >= 15)
                    _VoidInvoice = Streaming.readStringClientOrg(r, basedOn._VoidInvoice, 20);
                else
                    _VoidInvoice = NumberConvert.ToStringNull(r.readNum());
            }
            else _VoidInvoice = null;
            // Each string read takes the cached copy's value and a maximum length that matches the
            // field's StringLength attribute, such as 60 for YourRef and 1500 for Remark.
            if ((Set1 & 1L) != 0)
                _YourRef = Streaming.readStringClientOrg(r, basedOn._YourRef, 60);
            else _YourRef = null;
            if ((Set1 & 2L) != 0)
                _OurRef = Streaming.readStringClientOrg(r, basedOn._OurRef, 30);
            else _OurRef = null;
            if ((Set1 & 4L) != 0)
                _Remark = Streaming.readStringClientOrg(r, basedOn._Remark, 1500);
            else _Remark = null;
            if ((Set1 & 536870912L) != 0)
                _DeliveryAddress1 = Streaming.readStringClientOrg(r, basedOn._DeliveryAddress1, 60);
            else _DeliveryAddress1 = null;
            if ((Set1 & 1073741824L) != 0)
                _DeliveryAddress2 = Streaming.readStringClientOrg(r, basedOn._DeliveryAddress2, 60);
            else _DeliveryAddress2 = null;
            if ((Set1 & 2147483648L) != 0)
                _DeliveryAddress3 = Streaming.readStringClientOrg(r, basedOn._DeliveryAddress3, 60);
            else _DeliveryAddress3 = null;
            if ((Set1 & 562949953421312L) != 0)
                _DeliveryName = Streaming.readStringClientOrg(r, basedOn._DeliveryName, 60);
            else _DeliveryName = null;
            if ((Set1 & 1125899906842624L) != 0)
                _DeliveryZipCode = Streaming.readStringClientOrg(r, basedOn._DeliveryZipCode, 12);
            else _DeliveryZipCode = null;
            if ((Set1 & 2251799813685248L) != 0)
                _DeliveryCity = Streaming.readStringClientOrg(r, basedOn._DeliveryCity, 30);
            else _DeliveryCity = null;
            if ((Set1 & 70368744177664L) != 0)
                _Requisition = Streaming.readStringClientOrg(r, basedOn._Requisition, 30);
            else _Requisition = null;
            // Flags and creation time are read unconditionally, matching saveFields.
            _Flags = r.readByte();
            _Created = StreamingManager.readSmallDateTime(r);
            if ((Set1 & 36028797018963968L) != 0)
                _UpdatedAt = StreamingManager.readSmallDateTime(r);
            if ((Set1 & 288230376151711744L) != 0)
                _RelatedOrder = (int)r.readNum();
            if ((Set1 & 17179869184L) != 0)
                _OrderRefLine = r.readNum();
            if ((Set1 & 34359738368L) != 0)
                _ReferenceNumber = Streaming.readStringClientOrg(r, basedOn._ReferenceNumber, 20);
            else _ReferenceNumber = null;
            if ((Set3 & 1) != 0)
                _BatchNumber = Streaming.readStringClientOrg(r, basedOn._BatchNumber, 40);
            else _BatchNumber = null;
            if ((Set3 & 8) != 0)
                _CustomsNo = Streaming.readStringClientOrg(r, basedOn._CustomsNo, 20);
            else _CustomsNo = null;
            if ((Set3 & 64) != 0)
                _LastPackNote = (int)r.readNum();
            if ((Set3 & 128) != 0)
                _PicklistPrinted = Streaming.readSmallDate(r);
            if ((Set3 & 256) != 0)
                _DueDate = Streaming.readSmallDate(r);
            // The rate is read only inside the currency block, just as it was written. It is
            // widened from the stored float to a double.
            if ((Set1 & 128L) != 0)
            {
                _Currency = (Currencies)r.readByte();
                if ((Set3 & 16) != 0)
                    _ExchangeRate = NumberConvert.ToDouble(r.readSingle());
            }
            _OrderTotal = Streaming.readMoney(r);
            _CostValue = Streaming.readMoneyNull(r);
            if ((Set1 & 35184372088832L) != 0)
                _SalesValue = Streaming.readMoney(r);
            if ((Set1 & 67108864L) != 0)
                _DeliveryDate = Streaming.readSmallDateNull(r);
            if ((Set1 & 32768L) != 0)
                _LastInvoice = Streaming.readSmallDateNull(r);
            if ((Set1 & 262144L) != 0)
                _NextInvoice = Streaming.readSmallDateNull(r);
            if ((Set1 & 1048576L) != 0)
                _InvoiceDate = Streaming.readSmallDateNull(r);
            if ((Set1 & 2097152L) != 0)
            {
                if (SavedWithVersion >= 15)
                    _InvoiceNumber = Streaming.readStringClientOrg(r, basedOn._InvoiceNumber, 20);
                else
                    _InvoiceNumber = NumberConvert.ToStringNull(r.readNum());
            }
            else _InvoiceNumber = null;
            if ((Set1 & 4194304L) != 0)
                _InvoiceAmount = Streaming.readMoney(r);
            if ((Set1 & 8388608L) != 0)
                _PaymentId = Streaming.readStringClientOrg(r, basedOn._PaymentId, 50);
            else _PaymentId = null;
            if ((Set1 & 16777216L) != 0)
                _CachDiscount = Streaming.readMoney32(r);
            if ((Set1 & 33554432L) != 0)
                _CashDiscountDate = Streaming.readSmallDate(r);
            if ((Set1 & 140737488355328L) != 0)
                _SubscriptionEnded = Streaming.readSmallDate(r);
            if ((Set1 & 1024L) != 0)
                _EndDiscountPct = Streaming.readMoney16(r);
            if ((Set1 & 268435456L) != 0)
                _DocumentRef = (int)r.readNum();
            if ((Set3 & 1048576) != 0)
                _Offer = (int)r.readNum();
            if ((Set1 & 2199023255552L) != 0)
                _PackNotePrinted = StreamingManager.readSmallDateTime(r);
            if ((Set1 & 4398046511104L) != 0)
                _ConfirmPrinted = StreamingManager.readSmallDateTime(r);
            if ((Set3 & 65536) != 0)
                _ApprovedDate = StreamingManager.readSmallDateTime(r);
            if ((Set1 & 17592186044416L) != 0)
                _Prospect = (int)r.readNum();
            if ((Set3 & 512) != 0)
            {
                _ProjectTotal = Streaming.readMoneyNull(r);
                _ProjectCost = Streaming.readMoneyNull(r);
            }
            if ((Set3 & 1024) != 0)
            {
                _ProjectRevenueWork = Streaming.readMoneyNull(r);
                _ProjectRevenueItem = Streaming.readMoneyNull(r);
                _ProjectRevenueOutlay = Streaming.readMoneyNull(r);
            }
            if ((Set3 & 4096) != 0)
                _EnteredVatAmount = Streaming.readMoney32(r);
            if ((Set3 & 16777216) != 0)
                _PostingText = Streaming.readStringClientOrg(r, basedOn._PostingText, 50);
            else _PostingText = null;
            // Volume, cartons and weight have no entry in the reset list above, so their else
            // branches set them to 0 here.
            if ((Set3 & 131072) != 0)
                _Volume = Streaming.readMoney(r);
            else
                _Volume = 0d;
            // Divides the stored thousandths back out. For example, 2500 becomes 2.5.
            if ((Set3 & 262144) != 0)
                _Cartons = r.readNum() / 1000d;
            else
                _Cartons = 0d;
            if ((Set3 & 524288) != 0)
                _Weight = r.readNum() / 1000d;
            else
                _Weight = 0d;
            // The contact reference and name are read as a pair and cleared as a pair.
            if ((Set1 & 9007199254740992L) != 0)
            {
                _ContactRef = Streaming.readNum32Null(r);
                _ContactName = Streaming.readStringClientOrg(r, basedOn._ContactName, 100);
            }
            else
            {
                _ContactRef = 0;
                _ContactName = null;
            }
            if ((Set1 & 4294967296L) != 0)
                _DeliveryCountry = (CountryCode)r.readByte();
            else _DeliveryCountry = 0;
            // Creditor orders (type 2) read the account, group, price list and invoice account
            // against creditor tables. Every other type reads them against debtor tables.
            if (__DCType() == 2){
                _DCAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
                if ((Set1 & 16384L) != 0)
                    _Group = Streaming.ReadKeyStr(r, typeof(CreditorOrderGroup));
                else _Group = null;
                if ((Set1 & 72057594037927936L) != 0)
                    _PriceList = Streaming.ReadKeyStr(r, typeof(CreditorPriceList));
                else _PriceList = null;
                if ((Set1 & 144115188075855872L) != 0)
                    _InvoiceAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
                else _InvoiceAccount = null;
            } else{
                _DCAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
                if ((Set1 & 16384L) != 0)
                    _Group = Streaming.ReadKeyStr(r, typeof(DebtorOrderGroup));
                else _Group = null;
                if ((Set1 & 72057594037927936L) != 0)
                    _PriceList = Streaming.ReadKeyStr(r, typeof(DebtorPriceList));
                else _PriceList = null;
                if ((Set1 & 144115188075855872L) != 0)
                    _InvoiceAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
                else _InvoiceAccount = null;
            }
            // Absent enum bytes fall back to RecurringMethod.Never and
            // PaymentTypes.VendorBankAccount, the values written as 0 by saveFields.
            if ((Set1 & 524288L) != 0)
                _InvoiceInterval = (RecurringMethod)r.readByte();
            else _InvoiceInterval = RecurringMethod.Never;
            if ((Set1 & 2048L) != 0)
                _PaymentMethod = (PaymentTypes)r.readByte();
            else _PaymentMethod = PaymentTypes.VendorBankAccount;
            if ((Set1 & 65536L) != 0)
                _Payment = Streaming.ReadKeyStr(r, typeof(PaymentTerm));
            else _Payment = null;
            if ((Set1 & 256L) != 0)
                _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            else _TransType = null;
            if ((Set1 & 68719476736L) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else _Dim1 = null;
            if ((Set1 & 137438953472L) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else _Dim2 = null;
            if ((Set1 & 274877906944L) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else _Dim3 = null;
            if ((Set1 & 549755813888L) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else _Dim4 = null;
            if ((Set1 & 1099511627776L) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else _Dim5 = null;
            if ((Set1 & 131072L) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else _Employee = null;
            // The task is read only under a project bit, mirroring saveFields.
            if ((Set1 & 4096L) != 0)
            {
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
                if ((Set3 & 4194304) != 0)
                    _Task = r.readString(_Task);
                else _Task = null;
            }
            else
            {
                _Project = null;
                _Task = null;
            }
            if ((Set1 & 8192L) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else _PrCategory = null;
            if ((Set1 & 134217728L) != 0)
                _PostingAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else _PostingAccount = null;
            if ((Set1 & 8796093022208L) != 0)
                _Shipment = Streaming.ReadKeyStr(r, typeof(ShipmentType));
            else _Shipment = null;
            if ((Set1 & 281474976710656L) != 0)
                _LayoutGroup = Streaming.ReadKeyStr(r, typeof(DebtorLayoutGroup));
            else _LayoutGroup = null;
            if ((Set1 & 4503599627370496L) != 0)
                _Approver = Streaming.ReadKeyStr(r, typeof(Employee));
            else _Approver = null;
            if ((Set1 & 18014398509481984L) != 0)
                _DeliveryTerm = Streaming.ReadKeyStr(r, typeof(DeliveryTerm));
            else _DeliveryTerm = null;
            // The quantity always follows the production item. The variant count byte is present
            // only when Set3 bit 2048 was set on write.
            if ((Set1 & 576460752303423488L) != 0)
            {
                _ProdItem = Streaming.ReadKeyStr(r, typeof(InvItem));
                _ProdQty = r.readDouble();
                if ((Set3 & 2048) != 0)
                {
                    // Variants up to the stored count are read, and the rest are set to null.
                    int noVar = r.readByte();
                    if (noVar >= 1)
                        _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                    else _Variant1 = null;
                    if (noVar >= 2)
                        _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                    else _Variant2 = null;
                    if (noVar >= 3)
                        _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                    else _Variant3 = null;
                    if (noVar >= 4)
                        _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                    else _Variant4 = null;
                    if (noVar >= 5)
                        _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                    else _Variant5 = null;
                }
                else
                {
                    _Variant1 = null;
                    _Variant2 = null;
                    _Variant3 = null;
                    _Variant4 = null;
                    _Variant5 = null;
                }
            }
            else
            {
                _ProdItem = null;
                _ProdQty = 0;
            }
            if ((Set3 & 32) != 0)
                _ProducedQty = StreamingManager.readDouble(r);
            if ((Set1 & 8589934592L) != 0)
                _Installation = Streaming.ReadKeyStr(r, typeof(WorkInstallation));
            else _Installation = null;
            // The location is read only when the warehouse key came back non-null, which is how
            // the zero-byte case from saveFields is consumed.
            if ((Set3 & 2) != 0)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                if (_Warehouse != null)
                    _Location = Streaming.readStringClientOrg(r, basedOn._Location, 20);
                else
                    _Location = null;
            }
            else
            {
                _Warehouse = null;
                _Location = null;
            }
            if ((Set3 & 8192) != 0)
                _Split = Streaming.ReadKeyStr(r, typeof(GLSplitTemplate));
            else _Split = null;
            if ((Set3 & 2097152) != 0)
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            else _Vat = null;
            if ((Set3 & 8388608) != 0)
                _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
            else _WorkSpace = null;
            // Storage defaults to None when no production item carried it.
            if ((Set3 & 4) != 0)
                _Storage = (StorageRegister)r.readByte();
            else _Storage = StorageRegister.None;
            
            // These two values exist only from format 12 on, so older streams leave them as they
            // were.
            if (SavedWithVersion >= 12)
            {
                _TotalQty = StreamingManager.readMoney(r);
                _Lines = (short)r.readNum();
            }

            // unchanged reports whether the custom-field bytes equal the cached record's. The
            // built user-field row is taken over from the cached record only when they do
            // and the reader is not InternalUse. Otherwise it is cleared so UserField rebuilds
            // from _CustomFields on first use.
            _CustomFields = Streaming.readBytes(basedOn._CustomFields, r, out var unchanged);
            if ((!r.InternalUse) & unchanged)
                userFields = basedOn.userFields;
            else
                userFields = null;
        }

        /// <summary>
        /// The built row is used when there is one. Otherwise the row is built from the stored
        /// bytes, but only when bytes exist. An order with no user-field data returns null without
        /// creating a row.
        /// </summary>
        public object? GetUserFieldIdx(int index)
        {
            if (userFields != null) return userFields[index];
            if (_CustomFields != null) return UserField[index];
            return null;
        }
        /// <summary>
        /// These typed getters pass null to the TableFieldDataRow helpers when there is neither a
        /// row nor bytes. That way reading a field never builds an empty row.
        /// </summary>
        public long GetUserFieldInt64(int index) { return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime GetUserFieldDateTime(int index) { return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public double GetUserFieldDouble(int index) { return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public float GetUserFieldSingle(int index) { return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public bool GetUserFieldBoolean(int index) { return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public string? GetUserFieldString(int index) { return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index); }

        /// <summary>
        /// The name overloads resolve the index through GetUserFieldIndex for this company and
        /// class id, then call the index overloads.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string? GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        /// <summary>
        /// The name setters resolve the index the same way and then go through the index setters
        /// below.
        /// </summary>
        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string? value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// With no row and no bytes, writing the default value (0, MinValue, null, false or an
        /// empty string) is skipped, so it creates no empty row. For example, SetUserFieldInt64(i,
        /// 0) on an order without user fields does nothing, while a non-zero value builds the row
        /// through UserField.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != 0L || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != 0d || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != 0f || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldString(int index, string? value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null) UserField.setValue(index, value);
        }

        /// <summary>
        /// The user-field table id is the order class id, so orders sharing a class id share one
        /// field definition.
        /// </summary>
        public int UserFieldTableId()
        {
            return OrderClassId(__DCType());
        }

        /// <summary>
        /// Field definitions for this company and class. saveFields uses them to pack the built
        /// row.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, OrderClassId(__DCType()));
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, OrderClassId(__DCType()), Name);
        }

        /// <summary>
        /// Unlike the typed getters, this goes through UserField and so builds a row even when the
        /// order has no stored bytes.
        /// </summary>
        public object? GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, OrderClassId(__DCType()), UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, OrderClassId(__DCType()), UserField, Name, value);
        }

        /// <summary>
        /// Writes through UserField, which builds the row first when needed.
        /// </summary>
        public void SetUserFieldIdx(int index, object? value)
        {
            UserField[index] = value;
        }

        /// <summary>
        /// Exposes the field definitions to the script parser through ObjectWithUserDefinedFields.
        /// </summary>
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// The field's string value is used as a key and resolved against the given table id.
        /// FieldMasterRef does the same against a record type.
        /// </summary>
        public IdKey? FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public IdKey? FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces any row built from _CustomFields. saveFields then packs these values instead of
        /// the stored bytes.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }

        /// <summary>
        /// Builds the row lazily from _CustomFields, the company and the class id, then caches it
        /// in userFields. _CompanyId must already be right, or the row is built with the wrong
        /// field definitions.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, OrderClassId(__DCType())));
            }
            set
            {
                userFields = value;
            }
        }

        /// <summary>
        /// Display key of the order is its account, which subclasses may override.
        /// </summary>
        public virtual string KeyName { get { return _DCAccount; } }

        /// <summary>
        /// The order number as text, through NumberConvert.ToStringNull. The setter turns null into
        /// 0 and otherwise uses Int32.Parse, which throws on text that is not a number.
        /// </summary>
        public string KeyStr
        {
            get
            {
                return NumberConvert.ToStringNull((long)_OrderNumber); ;
            }

            set
            {
                _OrderNumber = (value != null) ? Int32.Parse(value) : 0;
            }
        }

        /// <summary>
        /// Names the property that KeyStr stands for.
        /// </summary>
        public virtual string PropertyOfKeyStr
        {
            get
            {
                return "OrderNumber";
            }
        }

        /// <summary>
        /// The stored time is converted to local time. MinValue is passed through unconverted and
        /// still means never updated.
        /// </summary>
        public DateTime UpdatedAt
        {
            get => _UpdatedAt != DateTime.MinValue ? _UpdatedAt.ToLocalTime() : DateTime.MinValue;
            set { }
        }

        public object? Attachment { get; set; }

        /// <summary>
        /// New headers start with flags 3, which means both _DeleteLines and _DeleteOrder are set.
        /// </summary>
        protected DCOrder()
        {
            _Flags = 3;
        }

        /// <summary>
        /// The setter only fills an unset company, so a header cannot be moved to another company
        /// through this property.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        /// <summary>
        /// Rebuilds an order header from an invoice and its account. When the invoice has a
        /// delivery account, that account becomes the order account and the invoicing account moves
        /// to _InvoiceAccount.
        /// </summary>
        public void CopyFrom(DCInvoice order, DCAccount deb)
        {
            _CompanyId = deb.CompanyId;
            if (order._DeliveryAccount != null)
            {
                _DCAccount = order._DeliveryAccount;
                _InvoiceAccount = deb._Account;
            }
            else
                _DCAccount = deb._Account;
            // The invoice's order number and creation time are kept, so the rebuilt header matches
            // the original order.
            _Created = order._OrderCreated;
            _OrderNumber = order._OrderNumber;
            var voidInvoice = order._VoidInvoice;
            // The invoice stores the settlement as a number. Only values from 1 up to
            // Int32.MaxValue - 1 are copied as text, and the field is left untouched otherwise.
            if (voidInvoice > 0 && voidInvoice < Int32.MaxValue)
                _VoidInvoice = NumberConvert.ToString(voidInvoice);
            _PricesInclVat = order._PricesInclVat;
            _YourRef = order._YourRef;
            _OurRef = order._OurRef;
            _Remark = order._Remark;
            _CustomsNo = order._CustomsNo;
            _ReferenceNumber = order._ReferenceNumber;
            _Requisition = order._Requisition;
            _EndDiscountPct = order._EndDiscountPct;
            _DeliveryDate = order._DeliveryDate; 
            _LayoutGroup = order._LayoutGroup;
            _ContactRef = order._ContactRef;
            // Only the packed bytes are taken over. Any row already built in userFields keeps
            // precedence over them.
            _CustomFields = order.CustomFields;

            // The invoice's delivery block is copied only when it has at least one delivery field
            // and some field differs from the account's delivery data. Otherwise the header keeps
            // its own delivery fields. The country is copied only inside this block.
            if (order._DeliveryName != null || order._DeliveryAddress1 != null || order._DeliveryAddress2 != null || 
                order._DeliveryAddress3 != null || order._DeliveryZipCode != null || order._DeliveryCity != null)
            {
                if (order._DeliveryName != deb._DeliveryName || order._DeliveryAddress1 != deb._DeliveryAddress1 ||
                    order._DeliveryAddress2 != deb._DeliveryAddress2 || order._DeliveryAddress3 != deb._DeliveryAddress3 ||
                    order._DeliveryZipCode != deb._DeliveryZipCode || order._DeliveryCity != deb._DeliveryCity)
                {
                    _DeliveryName = order._DeliveryName;
                    _DeliveryAddress1 = order._DeliveryAddress1;
                    _DeliveryAddress2 = order._DeliveryAddress2;
                    _DeliveryAddress3 = order._DeliveryAddress3;
                    _DeliveryZipCode = order._DeliveryZipCode;
                    _DeliveryCity = order._DeliveryCity;
                    _DeliveryCountry = order._DeliveryCountry;
                }
            }
            // Dimensions, employee, payment, terms, installation and project are copied
            // unconditionally, including nulls.
            _Dim1 = order._Dim1;
            _Dim2 = order._Dim2;
            _Dim3 = order._Dim3;
            _Dim4 = order._Dim4;
            _Dim5 = order._Dim5;
            _Employee = order._Employee;
            _Payment = order._Payment;
            _DeliveryTerm = order._DeliveryTerm;
            _Shipment = order._Shipment;
            _Installation = order._Installation;
            _Project = order._Project;
            _PrCategory = order._PrCategory;
        }
        #region Properties
        /// <summary>
        /// This setter and most below raise PropertyChanged on every assignment, even when the
        /// value is the same.
        /// </summary>
        [Display(Name = nameof(EndDiscountPct), ResourceType = typeof(DCOrderText))]
        public double EndDiscountPct
        {
            get { return _EndDiscountPct; }
            set
            {
                _EndDiscountPct = value;
                NotifyPropertyChanged(nameof(EndDiscountPct));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(PaymentTerm))]
        [Display(Name = nameof(Payment), ResourceType = typeof(PaymentText))]
        public string Payment
        {
            get { return _Payment; }
            set
            {
                _Payment = value;
                NotifyPropertyChanged(nameof(Payment));
            }
        }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = nameof(Project), ResourceType = typeof(PrStandardCategoryText))]
        public string Project
        {
            get { return _Project; }
            set
            {
                // Because ProjectName is derived from _Project, both notifications are raised, and
                // only when the key actually changes.
                if (_Project != value)
                {
                    _Project = value;
                    NotifyPropertyChanged(nameof(Project));
                    NotifyPropertyChanged(nameof(ProjectName));
                }
            }
        }

        /// <summary>
        /// Gets or sets the project categories.
        /// </summary>
        /// <value>The project categories.</value>
        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = nameof(PrCategory), ResourceType = typeof(ProjectTransClientText))]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                // Equality goes through ClientHelper.KeyEqual. When the keys match no notification
                // is raised, including for CategoryName.
                if (ClientHelper.KeyEqual(_PrCategory, value))
                    return;

                _PrCategory = value;
                NotifyPropertyChanged(nameof(PrCategory));
                NotifyPropertyChanged(nameof(CategoryName));
            }
        }

        /// <summary>
        /// Looked up from the project's name by key and marked NoSQL. It has no backing field.
        /// </summary>
        [Display(Name = nameof(ProjectName), ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Project), _Project); } }

        [Display(Name = nameof(CategoryName), ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(PrCategory), _PrCategory); } }
                
        /// <summary>
        /// Bound name for the settlement reference stored in _VoidInvoice.
        /// </summary>
        [Display(Name = "Settlement", ResourceType = typeof(DCOrderText))]
        public string? Settlements
        {
            get { return _VoidInvoice; }
            set 
            {
                _VoidInvoice = value;
                NotifyPropertyChanged(nameof(Settlements));
            }
        }

        /// <summary>
        /// Shows the currency through AppEnums.Currencies when that list is loaded, and the enum
        /// name otherwise.
        /// </summary>
        [AppEnum(EnumName = "Currencies")]
        [Display(Name = nameof(Currency), ResourceType = typeof(DCAccountText))]
        public string Currency
        {
            get
            {
                return AppEnums.Currencies == null ? _Currency.ToString() : AppEnums.Currencies.ToString((int)_Currency);
            }
            set
            {
                // The text is turned into the enum through its index in AppEnums.Currencies. A
                // null value leaves the currency unchanged.
                if (value != null)
                    SetCurrency((Currencies)(byte)AppEnums.Currencies.IndexOf(value));
            }
        }

        [Display(Name = "LineTotal", ResourceType = typeof(DCAccountText))]
        public double OrderTotal { get { return _OrderTotal; } }

        [Display(Name = nameof(CostValue), ResourceType = typeof(DCOrderText))]
        public double CostValue { get { return _CostValue; } }

        [ForeignKey(ForeignKeyTable = typeof(GLTransType))]
        [Display(Name = nameof(TransType), ResourceType = typeof(GLDailyJournalText))]
        public string TransType
        {
            get { return _TransType; }
            set
            {
                _TransType = value;
                NotifyPropertyChanged(nameof(TransType));
            }
        }

        /// <summary>
        /// Backed by bit 2 of _Flags, which the constructor sets.
        /// </summary>
        [Display(Name = nameof(DeleteOrder), ResourceType = typeof(DCOrderText))]
        public bool DeleteOrder
        {
            get { return _DeleteOrder; }
            set
            {
                _DeleteOrder = value;
                NotifyPropertyChanged(nameof(DeleteOrder));
            }
        }


        [Display(Name = nameof(DeleteLines), ResourceType = typeof(DCOrderText))]
        public bool DeleteLines
        {
            get { return _DeleteLines; }
            set
            {
                _DeleteLines = value;
                NotifyPropertyChanged(nameof(DeleteLines));
            }
        }

        [StringLength(60)]
        [Display(Name = nameof(DeliveryName), ResourceType = typeof(DCOrderText))]
        public string DeliveryName
        {
            get { return _DeliveryName; }
            set
            {
                _DeliveryName = value;
                NotifyPropertyChanged(nameof(DeliveryName));
            }
        }

        [StringLength(60)]
        [Display(Name = nameof(DeliveryAddress1), ResourceType = typeof(DCOrderText))]
        public string DeliveryAddress1
        {
            get { return _DeliveryAddress1; }
            set
            {
                _DeliveryAddress1 = value;
                NotifyPropertyChanged(nameof(DeliveryAddress1));
            }
        }

        [StringLength(60)]
        [Display(Name = nameof(DeliveryAddress2), ResourceType = typeof(DCOrderText))]
        public string DeliveryAddress2
        {
            get { return _DeliveryAddress2; }
            set
            {
                _DeliveryAddress2 = value;
                NotifyPropertyChanged(nameof(DeliveryAddress2));
            }
        }

        [StringLength(60)]
        [Display(Name = nameof(DeliveryAddress3), ResourceType = typeof(DCOrderText))]
        public string DeliveryAddress3
        {
            get { return _DeliveryAddress3; }
            set
            {
                _DeliveryAddress3 = value;
                NotifyPropertyChanged(nameof(DeliveryAddress3));
            }
        }

        [StringLength(12)]
        [Display(Name = nameof(DeliveryZipCode), ResourceType = typeof(DCOrderText))]
        public string DeliveryZipCode
        {
            get { return _DeliveryZipCode; }
            set
            {
                // The zip code is the only delivery field that skips the notification when the
                // value is the same.
                if (_DeliveryZipCode == value)
                    return;
                _DeliveryZipCode = value;
                NotifyPropertyChanged(nameof(DeliveryZipCode));
            }
        }

        [StringLength(30)]
        [Display(Name = nameof(DeliveryCity), ResourceType = typeof(DCOrderText))]
        public string DeliveryCity
        {
            get { return _DeliveryCity; }
            set
            {
                _DeliveryCity = value;
                NotifyPropertyChanged(nameof(DeliveryCity));
            }
        }

        /// <summary>
        /// The stored 0 code is shown as null, and setting null stores 0 again.
        /// </summary>
        [Display(Name = nameof(DeliveryCountry), ResourceType = typeof(DCOrderText))]
        public CountryCode? DeliveryCountry
        {
            get
            {
                if (_DeliveryCountry == 0)
                    return null;
                else
                    return _DeliveryCountry;
            }
            set
            {
                _DeliveryCountry = value != null ? value.Value : default(CountryCode);
                NotifyPropertyChanged(nameof(DeliveryCountry));
            }
        }

        /// <summary>
        /// Reads and writes the same stored code as DeliveryCountry, through country names. The
        /// setter passes the current code to UtilFunctions.SetCountry along with the name.
        /// </summary>
        [Display(Name = nameof(DeliveryCountryName), ResourceType = typeof(DCOrderText))]
        public string DeliveryCountryName
        {
            get { return UtilFunctions.CountryName(_DeliveryCountry); }
            set
            {
                _DeliveryCountry = UtilFunctions.SetCountry(value, _DeliveryCountry);
                NotifyPropertyChanged(nameof(DeliveryCountryName));
            }
        }

        /// <summary>
        /// The date is exposed through ClientHelper.DateTestNull and stored back through
        /// Util.Value.
        /// </summary>
        [Display(Name = nameof(DeliveryDate), ResourceType = typeof(DCOrderText))]
        public DateTime? DeliveryDate
        {
            get { return ClientHelper.DateTestNull(_DeliveryDate); }
            set
            {
                _DeliveryDate = Torlatec.Common.Utility.Util.Value(value);
                NotifyPropertyChanged(nameof(DeliveryDate));
            }
        }

        [StringLength(60)]
        [Display(Name = nameof(YourRef), ResourceType = typeof(DCOrderText))]
        public string YourRef
        {
            get { return _YourRef; }
            set
            {
                _YourRef = value;
                NotifyPropertyChanged(nameof(YourRef));
            }
        }

        [StringLength(30)]
        [Display(Name = nameof(OurRef), ResourceType = typeof(DCOrderText))]
        public string OurRef
        {
            get { return _OurRef; }
            set
            {
                _OurRef = value;
                NotifyPropertyChanged(nameof(OurRef));
            }
        }

        [StringLength(1500)]
        [Display(Name = nameof(Remark), ResourceType = typeof(DCOrderText))]
        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                NotifyPropertyChanged(nameof(Remark));
            }
        }

        /// <summary>
        /// A value with a zero time of day is returned unchanged. A value with a time is converted
        /// to local time and cut to its date.
        /// </summary>
        [Display(Name = nameof(Created), ResourceType = typeof(DCOrderText))]
        public DateTime Created
        {
            get { return _Created.TimeOfDay.TotalSeconds == 0d ? _Created : _Created.ToLocalTime().Date; }
            set { _Created = (value); NotifyPropertyChanged(nameof(Created)); }
        }

        /// <summary>
        /// Same test as Created, but it returns the full local timestamp.
        /// </summary>
        [Display(Name = nameof(Created), ResourceType = typeof(DCOrderText))]
        public DateTime CreatedTime
        {
            get { return _Created.TimeOfDay.TotalSeconds == 0d ? _Created : _Created.ToLocalTime(); }
            // Values with a time of day are stored as UTC, while pure dates are stored unchanged.
            // This is what lets the getters tell the two kinds apart.
            set { _Created = (value.TimeOfDay.TotalSeconds != 0d ? value.ToUniversalTime() : value); NotifyPropertyChanged(nameof(Created)); }
        }

        [Display(Name = nameof(LastInvoice), ResourceType = typeof(DCOrderText))]
        public DateTime LastInvoice
        {
            get { return _LastInvoice; }
        }

        /// <summary>
        /// Gets or sets the Employee on the order .
        /// </summary>
        /// <value>The Employee on the order </value>
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = nameof(Employee), ResourceType = typeof(EmployeeText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                _Employee = value;
                NotifyPropertyChanged(nameof(Employee));
            }
        }

        /// <summary>
        /// Gets or sets the ShipmentType on the order .
        /// </summary>
        /// <value>The ShipmentType on the order </value>
        [ForeignKey(ForeignKeyTable = typeof(ShipmentType))]
        [Display(Name = nameof(Shipment), ResourceType = typeof(DCOrderText))]
        public string Shipment
        {
            get { return _Shipment; }
            set
            {
                _Shipment = value;
                NotifyPropertyChanged(nameof(Shipment));
            }
        }

        [Display(Name = nameof(ShipmentName), ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string ShipmentName { get { return ClientHelper.GetName(_CompanyId, typeof(ShipmentType), _Shipment); } }

        /// <summary>
        /// Gets or sets the DeliveryTerm on the order .
        /// </summary>
        /// <value>The DeliveryTerm on the order </value>
        [ForeignKey(ForeignKeyTable = typeof(DeliveryTerm))]
        [Display(Name = nameof(DeliveryTerm), ResourceType = typeof(DCOrderText))]
        public string DeliveryTerm
        {
            get { return _DeliveryTerm; }
            set
            {
                _DeliveryTerm = value;
                NotifyPropertyChanged(nameof(DeliveryTerm));
            }
        }
        [Display(Name = nameof(DeliveryTerm), ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string DeliveryTermName { get { return ClientHelper.GetName(_CompanyId, typeof(DeliveryTerm), _DeliveryTerm); } }

        [Display(Name = nameof(DocumentRef), ResourceType = typeof(GLDailyJournalLineText))]
        public int DocumentRef
        {
            get { return _DocumentRef; }
            set { _DocumentRef = (value); NotifyPropertyChanged(nameof(DocumentRef)); }
        }

        /// <summary>
        /// Converted to local time unless it is MinValue, which means never printed.
        /// </summary>
        [Display(Name = nameof(PackNotePrinted), ResourceType = typeof(DCOrderText))]
        public DateTime PackNotePrinted
        {
            get { return _PackNotePrinted != DateTime.MinValue ? _PackNotePrinted.ToLocalTime() : DateTime.MinValue; }
        }

        [StringLength(30)]
        [Display(Name = nameof(Requisition), ResourceType = typeof(DCOrderText))]
        public string Requisition
        {
            get { return _Requisition; }
            set
            {
                _Requisition = value;
                NotifyPropertyChanged(nameof(Requisition));
            }
        }

        /// <summary>
        /// Gets or sets the Approver on the order.
        /// </summary>
        /// <value>The Employee of the order </value>
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = nameof(Approver), ResourceType = typeof(DCOrderText))]
        public string Approver
        {
            get { return _Approver; }
            set
            {
                _Approver = value;
                NotifyPropertyChanged(nameof(Approver));
            }
        }

        [Display(Name = nameof(Approved), ResourceType = typeof(DCOrderText))]
        public bool Approved
        {
            get { return _Approved; }
            set
            {
                _Approved = value;
                NotifyPropertyChanged(nameof(Approved));
            }
        }
        /// <summary>
        /// Changes to the contact reference raise no notification.
        /// </summary>
        public int ContactRef
        {
            get { return _ContactRef; }
            set { _ContactRef = (value); }
        }

        [Display(Name = "Contact", ResourceType = typeof(DCOrderText))]
        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = (value); NotifyPropertyChanged(nameof(ContactName)); }
        }

        [Display(Name = nameof(InvoiceDate), ResourceType = typeof(DCOrderText))]
        public DateTime InvoiceDate
        {
            get { return _InvoiceDate; }
            set { _InvoiceDate = (value); NotifyPropertyChanged(nameof(InvoiceDate)); }
        }

        /// <summary>
        /// Bound under the UpdatedAt display name, and returns the local time from UpdatedAt.
        /// </summary>
        [Display(Name = nameof(UpdatedAt), ResourceType = typeof(DCOrderText))]
        public DateTime UpdatedOn
        {
            get { return UpdatedAt; }
        }

        /// <summary>
        /// Line count as streamed from format 12 on.
        /// </summary>
        [Display(Name = "Lines", ResourceType = typeof(DCOrderText))]
        public int NoLines
        {
            get { return _Lines; }
            set
            {
                _Lines = value;
                NotifyPropertyChanged(nameof(NoLines));
            }
        }

        [Display(Name = "Qty", ResourceType = typeof(DCOrderText))]
        public double TotalQty
        {
            get { return _TotalQty; }
            set
            {
                _TotalQty = value;
                NotifyPropertyChanged(nameof(TotalQty));
            }
        }

        /// <summary>
        /// Gets or sets the Installation on the order .
        /// </summary>
        /// <value>The Installation on the order </value>
        [ForeignKey(ForeignKeyTable = typeof(WorkInstallation))]
        [Display(Name = "DeliveryAddress", ResourceType = typeof(DCOrderText))]
        public string Installation
        {
            get { return _Installation; }
            set
            {
                _Installation = value;
                NotifyPropertyChanged(nameof(Installation));
            }
        }

        [Display(Name = nameof(DeliveryIsInvoiceAddress), ResourceType = typeof(DCOrderText))]
        public bool DeliveryIsInvoiceAddress
        {
            get { return _DeliveryIsInvoiceAddress; }
            set
            {
                _DeliveryIsInvoiceAddress = value;
                NotifyPropertyChanged(nameof(DeliveryIsInvoiceAddress));
            }
        }


        /// <summary>
        /// The end discount on the order total, rounded to cents. For example, a total of 1234.56
        /// at 10 percent gives 123.456, which rounds to 123.46.
        /// </summary>
        [Display(Name = nameof(Discount), ResourceType = typeof(DCOrderText))]
        public double Discount
        {
            get { return Math.Round((_OrderTotal * _EndDiscountPct) / 100d, 2); }
        }

        /// <summary>
        /// The total after the end discount, rounded to cents. With the same numbers, 1234.56 × 90
        /// / 100 = 1111.104 gives 1111.10. With no discount the raw total is returned unrounded.
        /// </summary>
        [Display(Name = nameof(TotalBeforeVAT), ResourceType = typeof(DCOrderText))]
        public double TotalBeforeVAT
        {
            get
            {
                if (_EndDiscountPct != 0)
                    return Math.Round((_OrderTotal * (100d - _EndDiscountPct)) / 100d, 2);
                else
                    return _OrderTotal;
            }
        }

        [Display(Name = "ApprovedOn", ResourceType = typeof(DCOrderText))]
        public DateTime ApprovedDate
        {
            get { return (_ApprovedDate != DateTime.MinValue) ? _ApprovedDate.ToLocalTime() : DateTime.MinValue; }
            set { _ApprovedDate = System.DateTime.UtcNow; NotifyPropertyChanged(nameof(ApprovedDate)); }
        }

        /// <summary>
        /// Raises change notifications for balance-related names so that bound views read them
        /// again. None of those properties is declared here.
        /// </summary>
        public void RefreshBalance()
        {
            NotifyPropertyChanged("CurBalance");
            NotifyPropertyChanged("Overdue");
            NotifyPropertyChanged("CreditMax");
        }

        /// <summary>
        /// ClientHelper.DoubleTestNull turns the stored rate into a nullable value, and Util.Value
        /// turns it back.
        /// </summary>
        [Display(Name = nameof(ExchangeRate), ResourceType = typeof(DCInvoiceText))]
        public double? ExchangeRate
        {
            get { return ClientHelper.DoubleTestNull(_ExchangeRate); }
            set
            {
                _ExchangeRate = Torlatec.Common.Utility.Util.Value(value);
                NotifyPropertyChanged(nameof(ExchangeRate));
            }
        }

        /// <summary>
        /// Returns null when no currency is set. Otherwise it is the order currency over the
        /// company's currency, or the order currency alone when the company is not found.
        /// </summary>
        [Display(Name = "Symbol", ResourceType = typeof(DCInvoiceText))]
        public string ExchangeSymbol
        {
            get
            {
                if (_Currency == 0) return null;
                var comp = Company.Get(_CompanyId);
                if (comp != null) 
                    return AppEnums.Currencies.ToString((int)_Currency) + "/" + AppEnums.Currencies.ToString((int)comp._CurrencyId);
                else
                    return AppEnums.Currencies.ToString((int)_Currency);
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = nameof(Vat), ResourceType = typeof(GLTableText))]
        public string Vat
        {
            get { return _Vat; }
            set
            {
                _Vat = value;
                NotifyPropertyChanged(nameof(Vat));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(ProjectTask))]
        [Display(Name = nameof(Task), ResourceType = typeof(ProjectTransClientText))]
        public string Task
        {
            get { return _Task; }
            set { _Task = value; NotifyPropertyChanged(nameof(Task)); }
        }

        [Display(Name = nameof(DeliveryDateConfirmed), ResourceType = typeof(DCOrderText))]
        public bool DeliveryDateConfirmed
        {
            get { return _DeliveryDateConfirmed; }
            set
            {
                _DeliveryDateConfirmed = value;
                NotifyPropertyChanged(nameof(DeliveryDateConfirmed));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(PrWorkSpace))]
        [Display(Name = nameof(WorkSpace), ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace
        {
            get { return _WorkSpace; }
            set
            {
                if (ClientHelper.KeyEqual(_WorkSpace, value))
                    return;
                _WorkSpace = value;
                NotifyPropertyChanged(nameof(WorkSpace));
            }
        }

        /// <summary>
        /// The N3 format matches the thousandths precision kept when cartons and weight are
        /// streamed.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = nameof(Weight), ResourceType = typeof(InventoryText))]
        public double Weight { get { return _Weight; } }

        [Display(Name = nameof(Volume), ResourceType = typeof(InventoryText))]
        public double Volume { get { return _Volume; } }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = nameof(Cartons), ResourceType = typeof(InventoryText))]
        public double Cartons { get { return _Cartons; } }

        [StringLength(20)]
        [Display(Name = nameof(ReferenceNumber), ResourceType = typeof(DCOrderText))]
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set
            {
                _ReferenceNumber = value;
                NotifyPropertyChanged(nameof(ReferenceNumber));
            }
        }

        /// <summary>
        /// Gets or sets the posting account.
        /// </summary>
        /// <value>The posting account.</value>
        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "RevenueAccount", ResourceType = typeof(DCOrderText))]
        public string PostingAccount
        {
            get { return _PostingAccount; }
            set
            {
                _PostingAccount = value;
                NotifyPropertyChanged(nameof(PostingAccount));
            }
        }

        [StringLength(50)]
        [Display(Name = nameof(PostingText), ResourceType = typeof(DCOrderText))]
        public string PostingText
        {
            get { return _PostingText; }
            set { _PostingText = value; NotifyPropertyChanged(nameof(PostingText)); }
        }

        [StringLength(20)]
        [Display(Name = nameof(CustomsNo), ResourceType = typeof(DCOrderText))]
        public string CustomsNo
        {
            get { return _CustomsNo; }
            set
            {
                _CustomsNo = value;
                NotifyPropertyChanged(nameof(CustomsNo));
            }
        }

        [Display(Name = nameof(DueDate), ResourceType = typeof(DCTransText))]
        public DateTime DueDate
        {
            get
            {
                return _DueDate;
            }
            set { _DueDate = value; NotifyPropertyChanged(nameof(DueDate)); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLSplitTemplate))]
        [Display(Name = nameof(Split), ResourceType = typeof(GLDailyJournalLineText))]
        public string Split
        {
            get { return _Split; }
            set { _Split = value; NotifyPropertyChanged(nameof(Split)); }
        }
        /// <summary>
        /// Read-only view of the public taskSource field.
        /// </summary>
        public object? TaskSource { get { return taskSource; } }

        /// <summary>
        /// Allocates the six-slot array on first use. pos must be within 0 to 5, or the index
        /// throws.
        /// </summary>
        protected internal void setRef(object? obj, int pos)
        {
            if (refs == null)
                refs = new object[6];
            refs[pos] = obj;
        }

        /// <summary>
        /// Returns null while nothing has been stored, without allocating the array.
        /// </summary>
        protected internal object? getRef(int pos)
        {
            return refs != null ? refs[pos] : null;
        }

        /// <summary>
        /// Slot 0 holds inventory transactions, and the slots after it hold attachments, notes and
        /// contacts. Each getter casts the stored object back, so a slot must only receive its own
        /// collection type.
        /// </summary>
        public IEnumerable<InvTransClient> InventoryTransactions
        {
            get { return (IEnumerable<InvTransClient>)getRef(0); }
            set { setRef(value, 0); }
        }

        public IEnumerable<UserDocsClient> Attachments
        {
            get { return (IEnumerable<UserDocsClient>)getRef(1); }
            set { setRef(value, 1); }
        }

        public IEnumerable<UserNotesClient> Notes
        {
            get { return (IEnumerable<UserNotesClient>)getRef(2); }
            set { setRef(value, 2); }
        }

        public IEnumerable<ContactClient> Contacts
        {
            get { return (IEnumerable<ContactClient>)getRef(3); }
            set { setRef(value, 3); }
        }

        #endregion

        #region References
        /// <summary>
        /// Gets or sets the employee record .
        /// </summary>
        /// <value>The employee Reference of the order .</value>
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Employee), _Employee); } }

        /// <summary>
        /// Gets or sets the payment record .
        /// </summary>
        /// <value>The payment group Reference of the order .</value>
        [Reporting]
        public PaymentTermClient PaymentGroup { get { return ClientHelper.GetRefClient<PaymentTermClient>(_CompanyId, typeof(PaymentTerm), _Payment); } }

        /// <summary>
        /// Gets or sets the project client record.
        /// </summary>
        /// <value>The project Reference of the order .</value>
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Project), _Project); } }

        /// <summary>
        /// Gets or sets the prcategory record.
        /// </summary>
        /// <value>The PrCategory Reference of the order .</value>
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(_CompanyId, typeof(PrCategory), _PrCategory); } }

        /// <summary>
        /// Gets or sets the workinstallation client record.
        /// </summary>
        /// <value>The WorkInstallation Reference of the order .</value>
        [Reporting]
        public WorkInstallationClient InstallationRef { get { return ClientHelper.GetRefClient<WorkInstallationClient>(_CompanyId, typeof(WorkInstallation), _Installation); } }

        /// <summary>
        /// Gets or sets the workinstallation DeliveryRef record.
        /// </summary>
        /// <value>The WorkInstallation Reference of the order .</value>
        [Reporting]
        public WorkInstallationClient DeliveryRef { get { return ClientHelper.GetRefClient<WorkInstallationClient>(_CompanyId, typeof(WorkInstallation), _Installation); } }

        /// <summary>
        /// Gets or sets the ContactClient record .
        /// </summary>
        /// <value>The Contact Reference of the order .</value>
        [Reporting]
        public ContactClient ContactClientRef { get { return ClientHelper.GetRefClient<ContactClient>(_CompanyId, typeof(Contact), _ContactRef); } }

        /// <summary>
        /// Gets or sets the projecttask record.
        /// </summary>
        /// <value>The ProjectTask Reference of the order .</value>
        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // The project is looked up first. Without a project key or record there is no
                // task, and null is returned.
                var projref = ClientHelper.GetRef(_CompanyId, typeof(Project), _Project);
                if (projref != null)
                {
                    var proj = projref as Project;
                    // First look in cache since new task on order can then be on cached project.
                    if (proj != null)
                    {
                        return proj.FindTask(this._Task);
                    }
                    return ClientHelper.GetServerRef<ProjectTaskClient>(projref, typeof(ProjectTask), _Task);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the workspace record.
        /// </summary>
        /// <value>The WorkSpace Reference of the order .</value>
        [Reporting]
        public PrWorkSpaceClient WorkSpaceRef { get { return ClientHelper.GetRefClient<PrWorkSpaceClient>(_CompanyId, typeof(PrWorkSpace), _WorkSpace); } }

        /// <summary>
        /// Each dimension reference resolves its key against the matching dimension table for this
        /// company.
        /// </summary>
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

        /// <summary>
        /// Plain wrappers over the dimension keys that notify on every set. The SetMaster, CopyFrom
        /// and load paths write the fields directly and raise no notification.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            get => _Dim1;
            set
            {
                _Dim1 = value;
                NotifyPropertyChanged(nameof(Dimension1));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get => _Dim2;
            set
            {
                _Dim2 = value;
                NotifyPropertyChanged(nameof(Dimension2));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get => _Dim3;
            set
            {
                _Dim3 = value;
                NotifyPropertyChanged(nameof(Dimension3));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get => _Dim4;
            set
            {
                _Dim4 = value;
                NotifyPropertyChanged(nameof(Dimension4));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get => _Dim5;
            set
            {
                _Dim5 = value;
                NotifyPropertyChanged(nameof(Dimension5));
            }
        }
        #endregion

        /// <summary>
        /// Notifies only on a real change, and under the Currency property name.
        /// </summary>
        public void SetCurrency(Currencies Cur)
        {
            if (_Currency != Cur)
            {
                _Currency = Cur;
                NotifyPropertyChanged(nameof(Currency));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises the event only when there are subscribers. With none, the call does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Hands the object itself to consumers of calculated fields, and is left out of JSON so
        /// serialization does not recurse into it.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Gets or sets the company record.
        /// </summary>
        /// <value>The company Reference of the order .</value>
        [Reporting]
        public CompanyClient CompanyRef { get { return Company.Get(_CompanyId) as CompanyClient; } }
    }
}
