/*
 * Holds one row of an inventory statistic reply and fills itself from the stream; saveFields
 * writes nothing, so only reading is implemented. Each row carries quantity, cost and sales,
 * followed by a flag byte that says which key fields follow.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.Inventory
{
    public class Statistick : TorlatecStreamableEntity
    {
        public int _CompanyId;
        public DateTime _Date;
        public string _Item;
        public string _Account;
        public double _Qty;
        public double _Cost;
        public double _Sales;

        public int Version(int ClientAPIVersion)
        {
            return 1; // version must allways be 1 for Statistick 
        }
        public int ClassId()
        {
            return 131;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is accepted, and any other saved version throws VersionException.
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            // The company id comes from the reader, not from the stream.
            _CompanyId = r.CompanyId;
            _Qty = r.readDouble();
            _Cost = Streaming.readMoney(r);
            _Sales = Streaming.readMoney(r);

            // A flag of exactly 1 means only a date follows. Any other value is tested bit by bit
            // for HasItem and HasAccount, and each set bit adds one key string, read in that
            // order.
            byte hasMore = r.readByte();
            if (hasMore == 1)
                _Date = Streaming.readSmallDate(r);
            else
            {
                if ((hasMore & (int)StatisticEnum.HasItem) != 0)
                    _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
                if ((hasMore & (int)StatisticEnum.HasAccount) != 0)
                    _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
            }
        }
    }
}
