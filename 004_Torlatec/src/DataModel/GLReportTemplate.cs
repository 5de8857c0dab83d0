/*
 * Report template header: a name that serves as its key string, font settings and sizes, and a raw
 * flags byte. GLReportLine records point at it by RowId. It streams in one layout, version 2. On
 * load the name and font are read against the cached template with the same RowId, or against this
 * instance when none is cached.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLReportTemplate : TorlatecBaseEntity, IdKey
    {
        #region ClientPrvMembers
        private int _CompanyId;
        private int _RowId;
        public string _Name, _Font;
        public byte _FontSize, _TextSize, _AmountSize, _LineSpace;
        /// <summary>
        /// No bool accessors are defined here; the byte is streamed as is.
        /// </summary>
        private byte _Flags;
        #endregion

        public System.Type BaseEntityType()
        {
            return typeof(GLReportTemplate);
        }

        #region Misc

        /// <summary>
        /// Templates compare by _RowId once either side has one; otherwise reference equality
        /// applies.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as GLReportTemplate;
            if (o != null && (o._RowId != 0 || this._RowId != 0))
                return (_RowId == o._RowId);
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion
        #region TorlatecStreamableInterfaceMembers
        
        public int Version(int ClientAPIVersion)
        {
            // Always 2 regardless of client API, and loadFields accepts only 2.
            return 2;
        }

        public int ClassId()
        {
            return 87;
        }

        /// <summary>
        /// The order written here must match loadFields. _FontSize is read back with readByte,
        /// while the three sizes after it use readByteNull.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            Streaming.writeString(_Name, w);
            w.write(_Flags);
            Streaming.writeString(_Font, w);
            w.write(_FontSize);
            Streaming.writeNum(_TextSize, w);
            Streaming.writeNum(_AmountSize, w);
            Streaming.writeNum(_LineSpace, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Looks up the template already cached for this company and row id; its name and font
            // are handed to readString.
            GLReportTemplate original = (GLReportTemplate)Company.GetRecordFromCache(_CompanyId, typeof(GLReportTemplate), _RowId) ?? this;
            _Name =  Torlatec.DataModel.Streaming.readString(r, original._Name, 40);
            _Flags = (byte)r.readByte();
            _Font = Torlatec.DataModel.Streaming.readString(r, original._Font, 40);
            _FontSize = (byte)r.readByte();
            _TextSize = Torlatec.DataModel.Streaming.readByteNull(r);
            _AmountSize = Torlatec.DataModel.Streaming.readByteNull(r);
            _LineSpace = Torlatec.DataModel.Streaming.readByteNull(r);
        }
        #endregion

        #region IDKey
        public string KeyStr
        {
            get
            {
                // The template name doubles as its key string, so setting KeyStr renames the
                // template.
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public string KeyName
        {
            get
            {
                // Templates have no separate display name; always the empty string.
                return string.Empty;
            }
        }
        public string PropertyOfKeyStr { get { return "Name"; } }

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

        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                // Only takes effect while _CompanyId is 0, so the first non-zero company sticks.
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                this._RowId = value;
            }
        }
        #endregion
    }
}
