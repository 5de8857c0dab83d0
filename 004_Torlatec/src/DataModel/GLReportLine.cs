/*
 * One line of a GLReportTemplate, linked to its template through _ReportRowId and set up by
 * SetMaster. Eight formatting switches are packed into a single flags byte behind bool properties.
 * The record streams in one fixed layout, version 1, and equality needs both the line and template
 * ids to match.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLReportLine : TorlatecChildEntity, TorlatecBaseEntity
    {
        #region ClientPrvMembers
        private int _CompanyId;
        private int _ReportRowId;
        /// <summary>
        /// Equals pairs this with _ReportRowId.
        /// </summary>
        protected internal int _RowId;
        public int _SaveTotal;
        public byte _FontSize;
        public short _Indent, _LineSpace;
        /// <summary>
        /// Bits 0x01 to 0x80 map in order to _ExpressionSum, _Bold, _Italic, _Underline, _NewLine,
        /// _NewPage, _InvertSign and _Hide.
        /// </summary>
        private byte _Flags;
        public float _LineNumber;
        public string _Text, _Accounts;
        #endregion

        /// <summary>
        /// Only text, accounts, _SaveTotal and _Indent are considered; font size, line spacing,
        /// line number and flags are ignored.
        /// </summary>
        public bool HasValues()
        {
            return _Text != null || _Accounts != null || Streaming.HasValue(_SaveTotal) || Streaming.HasValue(_Indent);
        }

        #region Relations
        /// <summary>
        /// Zero means no template has been attached yet.
        /// </summary>
        public bool MasterIsSet()
        {
            return _ReportRowId != 0;
        }

        public System.Type GetMaster()
        {
            return typeof(GLReportTemplate);
        }

        /// <summary>
        /// Any entity supplies the company, but only a GLReportTemplate sets the template id and
        /// resets _RowId to 0; other types leave both unchanged.
        /// </summary>
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var GLReportTemplate = MasterEntity as GLReportTemplate;
               if (GLReportTemplate != null)
               {
                    _ReportRowId = GLReportTemplate.RowId;
                    _RowId = 0;
               }
        }
        #endregion

        /// <summary>
        /// Each setter clears its own bit and then adds it back for true. For example, _Bold = true
        /// on flags 0x05 gives (0x05 &amp; 0xFD) + 0x02 = 0x07.
        /// </summary>
        public bool _ExpressionSum { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & 0xFE) + (value == true ? 0x01 : 0)); } }
        public bool _Bold { get { return (_Flags & 0x02) != 0; } set { _Flags = (byte)((_Flags & 0xFD) + (value == true ? 0x02 : 0)); } }
        public bool _Italic { get { return (_Flags & 0x04) != 0; } set { _Flags = (byte)((_Flags & 0xFB) + (value == true ? 0x04 : 0)); } }
        public bool _Underline { get { return (_Flags & 0x08) != 0; } set { _Flags = (byte)((_Flags & 0xF7) + (value == true ? 0x08 : 0)); } }
        public bool _NewLine { get { return (_Flags & 0x10) != 0; } set { _Flags = (byte)((_Flags & 0xEF) + (value == true ? 0x10 : 0)); } }
        public bool _NewPage { get { return (_Flags & 0x20) != 0; } set { _Flags = (byte)((_Flags & 0xDF) + (value == true ? 0x20 : 0)); } }
        public bool _InvertSign { get { return (_Flags & 0x40) != 0; } set { _Flags = (byte)((_Flags & 0xBF) + (value == true ? 0x40 : 0)); } }
        public bool _Hide { get { return (_Flags & 0x80) != 0; } set { _Flags = (byte)((_Flags & 0x7F) + (value == true ? 0x80 : 0)); } }

        #region Misc

        public override bool Equals(object obj)
        {
            var o = obj as GLReportLine;
            // Both the line id and the template id must match once either line has a row id.
            if (o != null && (o._RowId != 0 || this._RowId != 0))
                return (_RowId == o._RowId && _ReportRowId == o._ReportRowId);
            return base.Equals(obj);
        }
        /// <summary>
        /// Uses _RowId alone, which Equals also requires to match, so equal lines share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion

        #region TorlatecStreamableInterfaceMembers
        public System.Type BaseEntityType()
        {
            return typeof(GLReportLine);
        }

        public int Version(int ClientAPIVersion)
        {
            // Always version 1, regardless of client API; loadFields rejects any other.
            return 1;
        }

        public int ClassId()
        {
            return 88;
        }

        /// <summary>
        /// The field order here must match loadFields exactly, starting with the template id.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_ReportRowId);
            w.writeNum(_RowId);
            w.write(_LineNumber);
            w.writeByte(_Flags);
            Streaming.writeNum(_Indent, w);
            w.write(_Text);
            w.write(_Accounts);
            w.writeByte(_FontSize);
            Streaming.writeNum(_SaveTotal, w);
            Streaming.writeNum(_LineSpace, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _ReportRowId = (int)r.readNum();
            _RowId = (int)r.readNum();
            _LineNumber = r.readSingle();
            _Flags = (byte)r.readByte();
            _Indent = Torlatec.DataModel.Streaming.readNum16Null(r);
            // The line's current text and accounts are passed to readStringClientOrg while
            // reading.
            _Text = Torlatec.DataModel.Streaming.readStringClientOrg(r, _Text, 100);
            _Accounts = Torlatec.DataModel.Streaming.readStringClientOrg(r, _Accounts, 200);
            _FontSize = (byte)r.readByte();
            _SaveTotal = Torlatec.DataModel.Streaming.readNum32Null(r);
            _LineSpace = Torlatec.DataModel.Streaming.readNum16Null(r);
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
        /// <summary>
        /// Read-only here; only SetMaster and loadFields change it.
        /// </summary>
        public int ReportRowId
        {
            get
            {
                return _ReportRowId;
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
