/*
 * A read-side record of quantity, cost and sales totals for one project and category, filled field
 * by field from a CustomReader in loadFields. Version reports format 1, and loadFields accepts
 * only that format.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.API.Service;

namespace Torlatec.API.Project
{
    public class ProjectTotals : TorlatecStreamableEntity
    {
        public int _CompanyId;
        public double _Qty;
        public double _Cost;
        public double _Sales;
        public string _Project;
        public string _PrCategory;
        public CategoryType _CatType;
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 431; }


        public void saveFields(CustomWriter w, int SaveVersion)
        {
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only stream format 1 is understood. Any other saved version goes to
            // VersionException.Exit before any field is read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            // The company id comes from the reader's own context, not from the stream bytes.
            _CompanyId = r.CompanyId;

            // The read order is the stream layout: three money values, then two key strings read
            // against their entity types, then one byte cast to CategoryType.
            _Qty = StreamingManager.readMoney(r);
            _Cost = StreamingManager.readMoney(r);
            _Sales = StreamingManager.readMoney(r);
            _Project = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Project));
            _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            _CatType = (CategoryType)r.readByte();
        }
    }
}
