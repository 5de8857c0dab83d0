/*
 * Keeps one numeric value per company and number type. The type is streamed as a byte, and the
 * number is written through writeMaxVal with int.MaxValue as its limit. When loading, the company
 * id comes from the reader rather than the stream.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class CompanyNumber : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;

        public CompanyNumberType _RowType;
        public int _Number;

        public override bool Equals(object obj) 
        {
            var cf = obj as CompanyNumber;
            // When the other record's type is zero, only the same instance matches; otherwise
            // records match on type alone, whatever their company or number.
            if (cf != null && cf._RowType != 0)
                return _RowType == cf._RowType;
            return this == cf;
        }

        public override int GetHashCode()
        {
            // The type goes into the top bits and the company id into the low bits, so type 2 and
            // company 7 give 536870912 + 7 = 536870919.
            return ((int)_RowType << 28) + _CompanyId;
        }

        public Type BaseEntityType()
        {
            return typeof(Torlatec.DataModel.CompanyNumber);
        }

        #region Unistream
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 12;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write((byte)_RowType);
            Streaming.writeMaxVal(_Number, int.MaxValue, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);

            _CompanyId = r.CompanyId;

            _RowType = (CompanyNumberType)r.readByte();
            // The number is read back as a long and narrowed to int.
            _Number = (int)r.readNum();
        }
        #endregion

        public CompanyNumber()
        {
        }

        #region Property Accessors
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
        #endregion
    }
}
