/*
 * Holds one journal setup: its name, line count, transaction type, number series, employee,
 * workspace, five dimension keys and a 16-bit _Flags word that the boolean and enum properties
 * read and write bit by bit. saveFields and loadFields stream the fields in matching order. The
 * line count is present only from layout 3, and Version chooses the layout from the client API
 * version. Equality and hashing use _RowId, and the constructor sets _DeleteLines before anything
 * is loaded.
 */
using System;
using System.Linq;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
[Serializable]
    public class PrJournal : TorlatecBaseEntity, Torlatec.Common.TorlatecStreamableEntity, Torlatec.Common.IdKey, Torlatec.Common.IRowId
    {
        /// <exclude/>
        public const int CLASSID = 112;

        /** Number of lines on the journal.*/
        public int _NumberOfLines;
        /// <summary>
        /// Set by loadFields from the reader, or once through CompanyId while still 0.
        /// </summary>
        int _CompanyId;
        int _RowId;
        /** The name of the journal.*/
        public String _Journal; 
        /** Administrative flags for this journal - please consider them specific bitfield properties in the following.*/
        short _Flags;
        /** The transaction type used for this journal.*/
        public String _TransType;
        /** The number serie used for this journal.*/
        public String _NumberSerie;
        /// <exclude/>
        public String _Employee; 
        /// <exclude/>
        public String _WorkSpace; 
        /// <exclude/>
        public String _Dim1;
        /// <exclude/>
        public String _Dim2;
        /// <exclude/>
        public String _Dim3;
        /// <exclude/>
        public String _Dim4;
        /// <exclude/>
        public String _Dim5;
        #region properties overrides
        /// <exclude/>
        public string KeyStr
        {
            get
            {
                return _Journal;
            }
            set
            {
                _Journal = value; 
            }
        }
        /// <exclude/>
        public string KeyName
        { 
            get
            {
                return _Journal; 
            }
        }
        /// <exclude/>
        public string PropertyOfKeyStr
        {
            get
            {
                return "Journal";
            }
        }
        /// <exclude/>
        public DateTime UpdatedAt { get; set; }
        /// <exclude/>
        public  bool HasNotes
        { 
            get { return false; }
            set { }
        }
        /// <exclude/>
        public  bool HasDocs
        {
            get { return false; }
            set { }
        }
        /// <exclude/>
        public object Attachment { get; set; }
        /// <summary>
        /// Blocked state is bit 16.
        /// </summary>
        public bool _Blocked { get { return (_Flags & 16) != 0; } set { _Flags = (short)((_Flags & (~16)) | (value ? 16 : 0));}}
        /// Bitfield controlling whether lines posted from this journal will be deleted
        public  bool _DeleteLines 
        { 
          get { return (_Flags & 32) != 0; }
          set { _Flags = (short)((_Flags & (~32)) | (value ? 32 : 0));}
        } 
/// Bitfield controlling whether vouchers will be generated
        public  bool _GenerateVoucher 
        { 
          // True only when bit 64 is set and bit 1024 is clear. The setter touches only bit 64, so
          // with bit 1024 set, assigning true still reads false. For example, flags 64 read true,
          // while 1088 (64 + 1024) read false.
          get { return (_Flags & (64+1024)) == 64; }
          set { _Flags = (short)((_Flags & (~64)) | (value ? 64 : 0));}
        }
/// Bitfield controlling whether lines posted from the journal will roll together into one voucher
        public  bool _OneVoucherForAll 
        {
          // Needs bits 64 and 128 set and bit 1024 clear. Setting this alone therefore reads false
          // until _GenerateVoucher is also set: flags 128 read false, while 192 read true. No
          // property here sets bit 1024; it arrives only through loaded flags.
          get { return (_Flags & (128+64+1024)) == (64+128); }
          set { _Flags = (short)((_Flags & (~128)) | (value ? 128 : 0));}
        }
        public  bool _EmptyAccountOnHold
        {
          get { return (_Flags & 4096) != 0; }
          set { _Flags = (short)((_Flags & (~4096)) | (value ? 4096 : 0));}
        }
/// Only allow Approved employees in journal.
        public  bool _UseApproved
        {
          get { return (_Flags & 8192) != 0; }
          set { _Flags = (short)((_Flags & (~8192)) | (value ? 8192 : 0));}
        }
/// Activates auto-save.
        public  bool _AutoSave
        {
          get { return (_Flags & 16384) != 0; }
          set { _Flags = (short)((_Flags & (~16384)) | (value ? 16384 : 0));}
        }

/// What date to use upon posting.
        public GLJournalDate _DateFunction 
        { 
          // The date choice uses bits 8 and 9 (mask 768). The value is masked to 0..3 and shifted
          // left by 8, so the value 2 is stored as 512.
          get { return (GLJournalDate)((_Flags >> 8) & 3); }
          set { _Flags = (short)((_Flags & (~768)) | (((short)value & 3)<<8)); }
        }
        #endregion
        /// <exclude/>
        public Type BaseEntityType() { return typeof(PrJournal); }
        /// <summary>
        /// Same rule as for categories: equal by _RowId when either side is non-zero, otherwise
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var record = obj as PrJournal;
            if (record != null)
            {
                if (record._RowId != 0 || _RowId != 0)
                  return _RowId == record._RowId;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Below 65 gives 1, 65–83 gives 2, 84–87 gives 3, and 88 or above gives 4. Streaming here
        /// tests only for 3 or higher.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
                return (ClientAPIVersion < 65) ? 1 : 2;
            return (ClientAPIVersion < 88) ? 3 : 4;
        }
        public int ClassId() { return CLASSID; }
        /// <exclude/>
        public void saveFields(CustomWriter w, int SaveVersion)  
        {
            // The write order must match loadFields exactly.
            w.writeNum(_RowId);
            w.write(_Journal);
            w.writeNum(_Flags);
            // The line count is present only from layout 3.
            if (SaveVersion >= 3) w.writeNum(_NumberOfLines);
            Streaming.writeString(_TransType, w);
            Streaming.writeString(_NumberSerie, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_WorkSpace, w);
        }

        /// <exclude/>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Layouts outside 1 to 4 go to VersionException.Exit before anything is read.
            if (SavedWithVersion < 1 || SavedWithVersion > 4) VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // The cached record with the same row, or this instance, supplies the previous journal
            // name to readString.
            var recInCache = (PrJournal)Company.GetRecordFromCache(_CompanyId, typeof(PrJournal), _RowId) ?? this; // we use this to improve memory leak
            _Journal = Streaming.readString(r, recInCache._Journal, 30);
            // The number read is narrowed back to the 16-bit flag word.
            _Flags = (short)r.readNum();
            // Older streams leave _NumberOfLines unchanged.
            if (SavedWithVersion >= 3) _NumberOfLines = (int)r.readNum();
            _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType)); 
            _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie)); 
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1)); 
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2)); 
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3)); 
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4)); 
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5)); 
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee)); 
            _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace)); 
        }
        /// <exclude/>
        public PrJournal() { _DeleteLines = true; }
        /// <exclude/>
        public int CompanyId 
        { 
            get { return _CompanyId; } 
            set 
            { 
             if (_CompanyId == 0) 
                _CompanyId = value;
            }
        }
        /// <exclude/>
        public int RowId 
        { 
            get { return _RowId; } 
            set
            {
                // Unlike the category row number, the full int is kept without narrowing.
                _RowId=value;
            }
        }
    }
}
