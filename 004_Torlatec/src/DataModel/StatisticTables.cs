using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A statistic table the server computes. The client only lists these among its tables
    /// (Global._Tables) and reads no fields of them.
    /// </summary>
    public abstract class StatisticTable : TorlatecBaseEntity
    {
        int _CompanyId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return GetType(); }
        public abstract int ClassId();
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
        }
    }

    /// <summary>Item sales per employee.</summary>
    public class EmployeeInvSales : StatisticTable { public override int ClassId() { return 271; } }

    /// <summary>Debtor sales per employee.</summary>
    public class EmployeeDebSales : StatisticTable { public override int ClassId() { return 272; } }

    /// <summary>EU sales of items.</summary>
    public class EUInvStat : StatisticTable { public override int ClassId() { return 273; } }

    /// <summary>Inventory sums at a date.</summary>
    public class InvSumDate : StatisticTable { public override int ClassId() { return 274; } }

    /// <summary>Stock status of items.</summary>
    public class InvStockStatus : StatisticTable { public override int ClassId() { return 275; } }
}
