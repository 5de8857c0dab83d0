/*
 * Presents order line storage references as reservation rows that can only be read through this
 * class. Item, Warehouse, Location and Variant1 to Variant5 are redeclared with new as getters
 * carrying Key and foreign key attributes. Movement is split by _MoveType into Moved, QtyReserved
 * and QtyOrdered. QtyDelivered and QtyReceived then route Moved to one side, depending on whether
 * the line counts as a purchase. Names and order, item, warehouse and location references are
 * resolved through ClientHelper on each read, from CompanyId and the stored keys.
 * InvReservationSort orders these rows by item, the five variants, warehouse, location and then
 * the two row ids.
 */
using Torlatec.DataModel;
using Torlatec.ClientTools.Controls;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Both arguments are cast to DCOrderLineStorageRef. String keys are compared with
    /// string.Compare, where null ranks before any value, and the row ids are compared by
    /// subtraction.
    /// </summary>
    public class InvReservationSort : IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (DCOrderLineStorageRef)_x; var y = (DCOrderLineStorageRef)_y;
            int value = string.Compare(x._Item, y._Item);
            if (value != 0)
                return value;
            value = string.Compare(x._Variant1, y._Variant1);
            if (value != 0)
                return value;
            value = string.Compare(x._Variant2, y._Variant2);
            if (value != 0)
                return value;
            value = string.Compare(x._Variant3, y._Variant3);
            if (value != 0)
                return value;
            value = string.Compare(x._Variant4, y._Variant4);
            if (value != 0)
                return value;
            value = string.Compare(x._Variant5, y._Variant5);
            if (value != 0)
                return value;
            value = string.Compare(x._Warehouse, y._Warehouse);
            if (value != 0)
                return value;
            value = string.Compare(x._Location, y._Location);
            if (value != 0)
                return value;
            // Reached only when item, all five variants, warehouse and location match. For
            // example, OrderRowId 12 against 15 gives -3, which puts x first.
            value = x.OrderRowId - y.OrderRowId;
            if (value != 0)
                return value;
            // Rows with equal OrderRowId fall back to the line id. A result of zero here means the
            // two rows are treated as equal.
            return x.OrderLineRowId - y.OrderLineRowId;
        }
    }

    [ClientTable(LabelKey = "Reservations")]
    public class InvReservationClient : DCOrderLineStorageRef
    {
        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "Item", ResourceType = typeof(InvItemStorageClientText))]
        [Key]
        new public string Item { get { return _Item; } }

        [Display(Name = "Name", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string ItemName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item); }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(InvItemStorageClientText))]
        [Key]
        new public string Warehouse { get { return _Warehouse; } }

        [ForeignKey(ForeignKeyTable = typeof(InvLocation))]
        [Display(Name = "Location", ResourceType = typeof(InvItemStorageClientText))]
        [Key]
        new public string Location { get { return _Location; } }

        [AppEnum(EnumName = "OrderType")]
        [Display(Name = "OrderType", ResourceType = typeof(DCOrderText))]
        public string DCType { get { return AppEnums.OrderType.ToString((int)_DCType); } }

        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
        public string OrderNumber
        {
            get
            {
                // A stored order number takes precedence and is formatted with
                // NumberConvert.ToString. Zero means no number is stored.
                if (_OrderNumber != 0)
                    return NumberConvert.ToString(_OrderNumber);

                // Without a number, the order row id is turned into a key through the table that
                // _DCType selects. For example, a sales order with OrderRowId 57 is looked up in
                // DebtorOrder.
                if (OrderRowId != 0)
                {
                    switch (_DCType)
                    {
                        case OrderType.SalesOrder: return ClientHelper.GetKey(CompanyId, typeof(DebtorOrder), OrderRowId);
                        case OrderType.PurchaseOrder: return ClientHelper.GetKey(CompanyId, typeof(CreditorOrder), OrderRowId);
                        case OrderType.Production: return ClientHelper.GetKey(CompanyId, typeof(ProductionOrder), OrderRowId);
                    }
                }
                // Reached when both values are zero, or when the order type is none of the three
                // handled, so the column stays empty.
                return null;

            }
        }


        [AppEnum(EnumName = "InvReservationType")]
        [Display(Name = "Reservation", ResourceType = typeof(DCOrderText))]
        public string MoveType { get { return AppEnums.InvReservationType.ToString((int)_MoveType); } }

        /// <summary>
        /// A line counts as a purchase for a purchase order, or for a production order when
        /// OrderLineRowId is 0. A production line with a non-zero line id goes to the delivered
        /// side below, like a sales line.
        /// </summary>
        bool IsPurchase { get { return _DCType == OrderType.PurchaseOrder || (_DCType == OrderType.Production && OrderLineRowId == 0); } }

        [Display(Name = "QtyDelivered", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public double QtyDelivered
        {
            get
            {
                if (IsPurchase)
                    return 0d;
                // Lines that are not purchases show Moved negated. For example, a Moved of -4
                // appears as 4 delivered.
                return -Moved;
            }
        }

        [Display(Name = "QtyReceived", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public double QtyReceived
        {
            get
            {
                // Purchase lines show Moved as received. Since QtyDelivered returns 0 in exactly
                // that case, at most one of the two columns is non-zero for any row.
                return IsPurchase ? Moved : 0d;
            }
        }

        [Display(Name = "Movement", ResourceType = typeof(InvItemStorageClientText))]
        [NoSQL]
        public double Moved { get { return _MoveType == 0 ? _Qty + _QtyDelivered : _QtyDelivered;  } }

        [Display(Name = "QtyReserved", ResourceType = typeof(InvItemStorageClientText))]
        [NoSQL]
        public double QtyReserved { get { return _MoveType == 1 ? _Qty : 0d; } }

        [Display(Name = "QtyOrdered", ResourceType = typeof(InvItemStorageClientText))]
        [NoSQL]
        public double QtyOrdered { get { return _MoveType == 2 ? _Qty : 0d; } }

        [Display(Name = "OrderDeliveryDate", ResourceType = typeof(InvItemStorageClientText))]
        [NoSQL]
        public DateTime OrderDeliveryDate { get { return _OrderDeliveryDate; } }

        [Display(Name = "LineDate", ResourceType = typeof(InvItemStorageClientText))]
        [NoSQL]
        public DateTime LineDate { get { return _LineDate; } }

        // Variants
        [ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        [Key]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        new public string Variant1 { get { return _Variant1; } }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
        [Key]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        new public string Variant2 { get { return _Variant2; } }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant3))]
        [Key]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        new public string Variant3 { get { return _Variant3; } }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant4))]
        [Key]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        new public string Variant4 { get { return _Variant4; } }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant5))]
        [Key]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        new public string Variant5 { get { return _Variant5; } }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant
        {
            get
            {
                // Trailing variants are dropped from the last non-null one, but gaps inside are
                // kept. With only Variant1 "A" and Variant3 "C" set, the result is "A;;C".
                if (_Variant5 != null) return StringBuilderReuse.Create(_Variant1).Append(';').Append(_Variant2).Append(';').Append(_Variant3).Append(';').Append(_Variant4).Append(';').Append(_Variant5).ToStringAndRelease();
                if (_Variant4 != null) return StringBuilderReuse.Create(_Variant1).Append(';').Append(_Variant2).Append(';').Append(_Variant3).Append(';').Append(_Variant4).ToStringAndRelease();
                if (_Variant3 != null) return StringBuilderReuse.Create(_Variant1).Append(';').Append(_Variant2).Append(';').Append(_Variant3).ToStringAndRelease();
                // Two parts are joined with plain concatenation, where a null part becomes empty.
                // With no variants set, the result is Variant1 itself, which may be null.
                if (_Variant2 != null) return _Variant1 + ";" + _Variant2;
                return _Variant1;
            }
        }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string VariantName
        {
            get
            {
                // Uses the same scheme as Variant, but each check and each part triggers a name
                // lookup. A variant whose name lookup gives null is treated as absent when it
                // comes last.
                if (Variant5Name != null) return StringBuilderReuse.Create(Variant1Name).Append(';').Append(Variant2Name).Append(';').Append(Variant3Name).Append(';').Append(Variant4Name).Append(';').Append(Variant5Name).ToStringAndRelease();
                if (Variant4Name != null) return StringBuilderReuse.Create(Variant1Name).Append(';').Append(Variant2Name).Append(';').Append(Variant3Name).Append(';').Append(Variant4Name).ToStringAndRelease();
                if (Variant3Name != null) return StringBuilderReuse.Create(Variant1Name).Append(';').Append(Variant2Name).Append(';').Append(Variant3Name).ToStringAndRelease();
                if (Variant2Name != null) return Variant1Name + ";" + Variant2Name;
                return Variant1Name;
            }
        }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name
        {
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

        public int Decimals
        {
            get
            {
                // Returns the item's _Decimals when _Item is set and resolves to an item.
                // Otherwise it falls back to 2.
                if (_Item != null)
                {
                    var inv = this.InvItem;
                    if (inv != null)
                        return inv._Decimals;
                }
                return 2;
            }
        }


        [Reporting]
        public InvItemClient InvItem
        {
            // Resolved from _Item on each read. Decimals depends on this property.
            get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item); }
        }

        [Reporting]
        public InvWarehouseClient InvWarehouse
        {
            // Performs the same lookup as WarehouseRef below.
            get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(InvWarehouse), _Warehouse); }
        }

        [Reporting]
        public DebtorOrderClient SalesOrder
        {
            get
            {
                // Each order reference applies only when _DCType matches. The row id is preferred,
                // and the formatted order number is the fallback key, which is the reverse of
                // OrderNumber's precedence.
                if (_DCType == Torlatec.DataModel.OrderType.SalesOrder)
                {
                    if (OrderRowId != 0)
                        return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(DebtorOrder), OrderRowId);
                    else if (_OrderNumber != 0)
                        return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(DebtorOrder), NumberConvert.ToString(_OrderNumber));
                }
                return null;
            }
        }

        [Reporting]
        public CreditorOrderClient PurchaseOrder
        {
            get
            {
                // Follows the same rule as SalesOrder, for purchase orders stored in
                // CreditorOrder.
                if (_DCType == Torlatec.DataModel.OrderType.PurchaseOrder)
                {
                    if (OrderRowId != 0)
                        return ClientHelper.GetRefClient<CreditorOrderClient>(CompanyId, typeof(CreditorOrder), OrderRowId);
                    else if (_OrderNumber != 0)
                        return ClientHelper.GetRefClient<CreditorOrderClient>(CompanyId, typeof(CreditorOrder), NumberConvert.ToString(_OrderNumber));
                }
                return null;
            }
        }

        [Reporting]
        public Torlatec.ClientTools.DataModel.ProductionOrderClient Production
        {
            get
            {
                // Follows the same rule as SalesOrder, for ProductionOrder.
                if (_DCType == Torlatec.DataModel.OrderType.Production)
                {
                    if (OrderRowId != 0)
                        return ClientHelper.GetRefClient<ProductionOrderClient>(CompanyId, typeof(ProductionOrder), OrderRowId);
                    else if (_OrderNumber != 0)
                        return ClientHelper.GetRefClient<ProductionOrderClient>(CompanyId, typeof(ProductionOrder), NumberConvert.ToString(_OrderNumber));
                }
                return null;
            }
        }

        
        [Reporting]
        public InvWarehouseClient WarehouseRef
        {
            get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(InvWarehouse), _Warehouse); }
        }

        [Reporting]
        public InvLocationClient LocationRef
        {
            // A location is found by the warehouse and location pair, not by _Location alone.
            get { return InvLocationClient.Lookup(CompanyId, _Warehouse, _Location); }
        }


        /// <summary>
        /// Returns the object itself. JsonIgnore stops the serializer from following this self
        /// reference.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
