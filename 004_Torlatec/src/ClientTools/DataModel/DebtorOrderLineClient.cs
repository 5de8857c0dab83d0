/*
 * Binds one customer order line to its DebtorOrder master, on top of the shared debtor line base.
 * It adds an order number kept in step with the master's row id and a Reporting property that
 * returns the master client object. RefMaster gives the base class DebtorOrder as the master data
 * type.
 */
namespace Torlatec.ClientTools.DataModel
{
    using System;
    using Torlatec.Common;
    using Torlatec.Common.User;
    using System.ComponentModel.DataAnnotations;
    using Torlatec.Common.Utility;
    using Torlatec.DataModel;

    [ClientTable(LabelKey = "OrdersLine")]
    public class DebtorOrderLineClient : DebtorCommonOrderLineClient, TorlatecChildEntity
    {
        public override byte __DCType() { return (byte)DCType.DebtorOrder; }
        public Type BaseEntityType() { return typeof(Torlatec.DataModel.DebtorOrderLine); }
        public Type GetMaster() { return typeof(DebtorOrderClient); }
        public override Type RefMaster() { return typeof(Torlatec.DataModel.DebtorOrder); }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrder))]
        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public string OrderNumber
        {
            get
            {
                // A line with a row id but no number takes its key text from the DebtorOrder
                // cache; otherwise the stored int is turned into text.
                var rowid = OrderRowId;
                if (rowid != 0 && _OrderNumber == 0)
                    return ClientHelper.GetKey(CompanyId, typeof(Torlatec.DataModel.DebtorOrder), rowid);
                return NumberConvert.ToString(_OrderNumber);
            }
            set
            {
                // The text is parsed into the int field. Name is notified too, and the row id is
                // then looked up from the same text.
                _OrderNumber = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("OrderNumber");
                NotifyPropertyChanged("Name");
                // The row id is taken from the matching order. When no order matches, the row id
                // is cleared.
                var rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.DebtorOrder), value);
                _OrderRowId = rec != null ? ((IRowId)rec).RowId : 0;
            }
        }

        public int OrderNumberOrg
        {
            get
            {
                // Returns the stored number when nonzero. Otherwise it parses the getter's text,
                // which may come from the row id lookup.
                if (_OrderNumber == 0)
                    return (int)NumberConvert.ToInt(OrderNumber);
                return _OrderNumber;
            }
        }

        [Reporting]
        public DebtorOrderClient Order
        {
            get
            {
                // The row id is tried before the number; with neither set the result is null.
                if (OrderRowId != 0)
                    return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrder), OrderRowId);
                else if (_OrderNumber != 0)
                    return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrder), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }
    }
}
