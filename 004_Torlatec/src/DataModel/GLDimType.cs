/*
 * Base for the dimension types: each subclass overrides __DimType with its number, which drives
 * equality, hashing and ClassId. A record streams its row number, code and name, and from version
 * 2 a flags byte. On load, the code and name are read against the cached record of the same
 * subclass and row number, falling back to this instance.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Used to add/configure new dimensions to your system.
    /// Dimensions you already created in Project / Defaults are automatically attached to the others, which do not map to a given table.
    /// Default of names can be changed in Company / Options and Projects / Options, but is automatically set when you enter a new dimension.
    /// </summary>
    public partial class GLDimType : TorlatecStreamableEntity
    {
        #region ClientPrvMembers
        /// <summary>
        /// Five subclasses, GLDimType1 to GLDimType5, return dimension numbers 1 to 5.
        /// </summary>
        public const int MaxDimensions = 5;
        /// <summary>
        /// Base dimension number 0, returned by __DimType unless a subclass overrides it.
        /// </summary>
        const byte _DimType = 0;
        private int _CompanyId;
        private short _RowNo;
        private byte _Flags;

        public string _Dim;
        public string _Name;
        #endregion

        /// <summary>
        /// Protected, so only subclasses such as GLDimType1 can be created.
        /// </summary>
        protected GLDimType()
        {
        }

        #region Misc
        public override bool Equals(object obj)
        {
            var o = obj as GLDimType;
            // Dimension number is part of equality, so row 3 of GLDimType1 never equals row 3 of
            // GLDimType2.
            if (o != null && (o._RowNo != 0 || this._RowNo != 0))
                return (__DimType() == o.__DimType() && _RowNo == o._RowNo);
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Row number times dimension shifted left by 10; for dimension 2, row 3 gives 3 × 2048
            // = 6144. With dimension 0 every row hashes to 0.
            return _RowNo * (__DimType() << 10);
        }
        public virtual byte __DimType()
        {
            return _DimType;
        }
        #endregion

        #region IDKey
        public int RowId
        {
            get
            {
                return _RowNo;
            }
            set
            {
                // The int is cast to short, so values outside the short range wrap, e.g. 70000
                // becomes 4464.
                this._RowNo = (short)value;
            }
        }
        public string KeyStr
        {
            get
            {
                return _Dim;
            }
            set
            {
                _Dim = value;
            }
        }
        public string KeyName
        {
            get
            {
                return _Name;
            }
        }
        public string PropertyOfKeyStr { get { return "Dim"; } }

        public DateTime UpdatedAt
        {
            get;
            set;
        }

        /// <summary>
        /// Always false; the setters of HasNotes and HasDocs discard the value.
        /// </summary>
        public bool HasNotes
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
        public bool HasDocs
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
        public object Attachment
        {
            get;
            set;
        }
        #endregion

        #region Properties
        /// <summary>
        /// When set, the dimension cannot be used in postings
        /// </summary>
        public bool _Blocked
        {
            get
            {
                return ((_Flags & 0x01) == 1);
            }
            set
            {
                // Clears bit 0 and then adds 1 for true, leaving the other seven flag bits
                // untouched.
                _Flags = (byte)((_Flags & 0xFE) + ((value == true) ? 1 : 0));
            }
        }
        #endregion

        #region TorlatecStreamableInterfaceMembers
        
        public int Version(int ClientAPIVersion)
        {
            // Clients below API 77 get version 1, which carries no flags byte.
            return ClientAPIVersion < 77 ? 1 : 2;
        }

        public int ClassId()
        {
            // Gives 141 to 145 for GLDimType1 to GLDimType5.
            return 140 + __DimType();
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Dim);
            w.write(_Name);
            if (SaveVersion >= 2)
                Streaming.writeNum(_Flags, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // The cache key uses this subclass's BaseEntityType and the row number just read; its
            // current _Dim and _Name are handed to readString.
            GLDimType original = (GLDimType)Company.GetRecordFromCache(_CompanyId, ((TorlatecBaseEntity)this).BaseEntityType(), (int)_RowNo) ?? this;
            _Dim =  Torlatec.DataModel.Streaming.readString(r, original._Dim, 10);
            _Name =  Torlatec.DataModel.Streaming.readString(r, original._Name, 30);
            // A version 1 stream leaves _Flags as it was.
            if (SavedWithVersion >= 2)
                _Flags =  Torlatec.DataModel.Streaming.readByteNull(r);
        }
        #endregion

        #region Properties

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
