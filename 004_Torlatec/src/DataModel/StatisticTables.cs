using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Item sales per employee: a statistic table the server computes. The client only lists it among
    /// its tables (Global._Tables) and reads no fields of it.
    /// </summary>
    public class EmployeeInvSales : TorlatecBaseEntity
    {
        public const int CLASSID = 271;

        int _CompanyId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(EmployeeInvSales); }
        public int ClassId() { return CLASSID; }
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

    /// <summary>
    /// Debtor sales per employee: a statistic table the server computes. The client only lists it among
    /// its tables (Global._Tables) and reads no fields of it.
    /// </summary>
    public class EmployeeDebSales : TorlatecBaseEntity
    {
        public const int CLASSID = 272;

        int _CompanyId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(EmployeeDebSales); }
        public int ClassId() { return CLASSID; }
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

    /// <summary>
    /// EU sales of items: a statistic table the server computes. The client only lists it among
    /// its tables (Global._Tables) and reads no fields of it.
    /// </summary>
    public class EUInvStat : TorlatecBaseEntity
    {
        public const int CLASSID = 273;

        int _CompanyId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(EUInvStat); }
        public int ClassId() { return CLASSID; }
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

    /// <summary>
    /// Inventory sums at a date: a statistic table the server computes. The client only lists it among
    /// its tables (Global._Tables) and reads no fields of it.
    /// </summary>
    public class InvSumDate : TorlatecBaseEntity
    {
        public const int CLASSID = 274;

        int _CompanyId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(InvSumDate); }
        public int ClassId() { return CLASSID; }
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

    /// <summary>
    /// Stock status of items: a statistic table the server computes. The client only lists it among
    /// its tables (Global._Tables) and reads no fields of it.
    /// </summary>
    public class InvStockStatus : TorlatecBaseEntity
    {
        public const int CLASSID = 275;

        int _CompanyId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(InvStockStatus); }
        public int ClassId() { return CLASSID; }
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
}
