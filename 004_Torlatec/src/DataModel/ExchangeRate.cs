using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class ExchangeRate : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public DateTime _Date;
        public byte _CCY1;
        public byte _CCY2;
        public float _Rate;

        // User code begin: Torlatec.Client.DataModel.ExchangeRate.CS

        public Currencies Ccy1
        {
            get { return (Currencies)_CCY1; }
        }
        public Currencies Ccy2
        {
            get { return (Currencies)_CCY2; }
        }

        // User code end

        public Type BaseEntityType()
        {
            return typeof(ExchangeRate);
        }

        public override bool Equals(object obj)
        {
            // User code begin: Torlatec.Client.DataModel.ExchangeRate.Equals
            ExchangeRate x = (obj as ExchangeRate);
            // A record with currency 1 equal to zero counts as unkeyed and matches only itself.
            if (x != null && x._CCY1 != 0)
                return _Date == x._Date && _CCY1 == x._CCY1 && _CCY2 == x._CCY2;
            return this == x;
            // User code end
        }

        /// <summary>
        /// If either currency byte is 0, the product is 0 for every date, so all such records share
        /// one hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            // User code begin: Torlatec.Client.DataModel.ExchangeRate.GetHashCode
            return (_CCY1 * _CCY2) * Util.GetHashCode(_Date);
            // User code end
		}

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 111;
        }

        public int CompanyId { get; set; }

        /// <summary>
        /// Order is date, currency 1, currency 2, rate. It must match loadFields exactly.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // User code begin: Torlatec.Client.DataModel.ExchangeRate.beforesave

            // User code end

            Streaming.writeSmallDate(_Date, w);
            w.write(_CCY1);
            w.write(_CCY2);
            w.write(_Rate);

            // User code begin: Torlatec.Client.DataModel.ExchangeRate.aftersave
		
            // User code end
        }

        /// <summary>
        /// Version 1 only. CompanyId comes from the reader, not the stream.
        /// </summary>
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            CompanyId = r.CompanyId;
            _Date = Streaming.readSmallDate(r);
            _CCY1 = r.readByte();
            _CCY2 = r.readByte();
            _Rate = r.readSingle();

            // User code begin: Torlatec.Client.DataModel.ExchangeRate.loadFields

            // User code end

            // User code begin: Torlatec.Client.DataModel.ExchangeRate.afterloadfields

            // User code end

        }


        // User code begin: Torlatec.Client.DataModel.ExchangeRate.CS

        protected ExchangeRate()
        {

        }

        // User code end 
    }
}
