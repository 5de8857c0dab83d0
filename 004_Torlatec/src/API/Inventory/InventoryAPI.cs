/*
 * Client-side wrappers for inventory maintenance calls that merge duplicate items, warehouses or
 * locations and recalculate bill-of-materials prices. Each method writes its arguments into a
 * request from InitCall in a fixed order, then sends it with CallErrorCode and returns only the
 * resulting error code.
 */
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.API.GeneralLedger;
using Torlatec.Common.User;
using Torlatec.Common.Utility;
using System;
using System.Collections.Generic;

namespace Torlatec.API.Inventory
{
    public class InventoryAPI : Torlatec.API.Service.BaseAPI
    {
        public InventoryAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity) { }
        public InventoryAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Both items are identified to the server only by RowId, with the item to remove written
        /// first and the surviving item second.
        /// </summary>
        public Task<ErrorCodes> JoinTwoItems(InvItem ToBeDeleted, InvItem JoinInto)
        {
            CheckCompany(ToBeDeleted);
            CheckCompany(JoinInto);
            var r = InitCall(MethodId.InventoryAPI_JoinTwoItems);
            r.writeNum(ToBeDeleted.RowId);
            r.writeNum(JoinInto.RowId);
            return CallErrorCode(r);
        }

        /// <summary>
        /// With no target warehouse, a null is written in the target slot.
        /// </summary>
        public Task<ErrorCodes> JoinTwoWarehouses(InvWarehouse ToBeDeleted, InvWarehouse JoinInto = null)
        {
            CheckCompany(ToBeDeleted);
            CheckCompany(JoinInto);
            var r = InitCall(MethodId.InventoryAPI_JoinTwoWarehouses);
            r.write(ToBeDeleted._Warehouse);
            r.write(JoinInto != null ? JoinInto._Warehouse : null);
            return CallErrorCode(r);
        }

        /// <summary>
        /// A target location overrides JoinIntoWarehouse, which is only read when JoinInto is null.
        /// </summary>
        public Task<ErrorCodes> JoinTwoLocations(InvLocation ToBeDeleted, InvWarehouse JoinIntoWarehouse = null, InvLocation JoinInto = null)
        {
            CheckCompany(ToBeDeleted);
            CheckCompany(JoinInto);
            var r = InitCall(MethodId.InventoryAPI_JoinTwoLocations);
            r.write(ToBeDeleted._Warehouse);
            r.write(ToBeDeleted._Location);
            if (JoinInto != null)
            {
                r.write(JoinInto._Warehouse);
                r.write(JoinInto._Location);
            }
            else
            {
                // Fallback case: writes the warehouse key, or null, followed by a zero byte in
                // place of a location.
                r.write(JoinIntoWarehouse != null ? JoinIntoWarehouse._Warehouse : null);
                r.writeByte0(); // no location, only fallback warehouse
            }
            return CallErrorCode(r);
        }

        public Task<ErrorCodes> RecalculateBOMPrices(bool UpdateCost, bool UpdateSales1, bool UpdateSales2, bool UpdateSales3, List<int> items = null)
        {
            var r = InitCall(MethodId.InventoryAPI_RecalculateBOMPrices);
            // Bit mask of price fields to update: cost 1, sales1 2, sales2 4, sales3 8. For
            // example, cost plus sales2 gives 1 | 4 = 5, sent as one byte.
            int fields = 0;
            if (UpdateCost)
                fields |= 1;
            if (UpdateSales1)
                fields |= 2;
            if (UpdateSales2)
                fields |= 4;
            if (UpdateSales3)
                fields |= 8;
            r.write((byte)fields);
            // A list is sent as its count followed by each id, and a null list as a single zero
            // byte.
            if (items != null)
            {
                r.writeNum(items.Count);
                foreach (var i in items)
                    r.writeNum(i);
            }
            else
                r.writeByte0();
            return CallErrorCode(r);
        }

    }
}
