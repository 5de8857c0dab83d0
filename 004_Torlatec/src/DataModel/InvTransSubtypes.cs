/*
 * Three InvTrans subclasses that differ only in their DC type and base entity type. The DC type
 * chooses the user-field table and the default movement type for full saves in InvTrans.
 */
using Torlatec.Common;
using System;

namespace Torlatec.DataModel
{
    public class ProductionPostedTrans : InvTrans, ITableFieldData
    {
        public override Byte __DCType() { return (Byte)DCType.ProductionPosted; }
        public override Type BaseEntityType() { return typeof(ProductionPostedTrans); }
    }

    public class CreditorInvTrans : InvTrans, ITableFieldData
    {
        public override Byte __DCType() { return (Byte)DCType.Creditor; }
        public override Type BaseEntityType() { return typeof(CreditorInvTrans); }
    }

    public class DebtorInvTrans : InvTrans, ITableFieldData
    {
        public override Byte __DCType() { return (Byte)DCType.Debtor; }
        public override Type BaseEntityType() { return typeof(DebtorInvTrans); }
    }
}
