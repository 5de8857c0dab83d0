/*
 * Describes one user-defined field of a table: its owning company and table, its 1-based field
 * number, its type, its display texts, and a bit-packed _Flags short of options. saveFields and
 * loadFields stream the definition for versions 2 to 5, and from version 4 a presence byte marks
 * which optional members follow. Static helpers resolve a field name to a column index through the
 * company, falling back to a pluggable delegate, and copy matching user-field values between
 * records. GetInstance reuses strings from the field's value list, so repeated values share one
 * instance.
 */
using System;
using Torlatec.Common;
using Torlatec.API.Service;
using Torlatec.ClientTools.DataModel;
using static Torlatec.Script.parser;

namespace Torlatec.DataModel
{
    public class TableField : TorlatecChildEntity, UserDefinedField
    {
        internal Object LastValue;

        /// <summary>
        /// GetUserFieldIndex consults this fallback resolver only when the company lookup yields no
        /// index. It may be left null, in which case the lookup returns -1.
        /// </summary>
        public delegate int GetUserFieldIndexDl(int CompanyId, int TableId, string Name);
        public static GetUserFieldIndexDl dlgGetUserFieldIndex;

        public const int CLASSID = 63;
        public string[] EnumLst;
        int _CompanyId;
        int _TableId;
        short _FieldNo;
        short _Flags;
        public CustomTypeCode _FieldType;
        public int _Length;
        public int _MaxWidth;
        public Byte _Order;
        public string _Name;
        public string _Prompt;
        public string _Format;
        public string _GroupName;
        public string _RefTable;

        internal Byte FieldTypeInternal()
        {
            return (Byte)_FieldType;
        }

        public string PropName
        {
            get { return _Name; }
        }

        /// <summary>
        /// Zero-based column position derived from the 1-based _FieldNo: field number 1 maps to
        /// index 0, and an unset field number 0 gives -1.
        /// </summary>
        public int Index
        {
            get
            {
                return _FieldNo - 1;
            }
        }

        public bool MasterIsSet()
        {
            return _TableId != 0; 
        }

        public Type GetMaster()
        {
            return typeof(TableData);
        }

        /// <summary>
        /// Takes the company and, as a first guess, the master's class id as the table id, and
        /// resets the field number. Three master kinds replace that guess with their own table id:
        /// class id 61 through TableData.UserFieldTableId, 400 through TableTrans.UserFieldTableId,
        /// and a TableHeader through ClassIdForTableData (header row 12 gives 65548). When the cast
        /// fails, the raw class id stays.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            this._TableId = ((TorlatecStreamableEntity)MasterEntity).ClassId();
            this._FieldNo = 0;
            if (_TableId == 61)
            {
                var userM = MasterEntity as TableData;
                if (userM != null)
                    _TableId = userM.UserFieldTableId();
            }
            else if (_TableId == 400)
            {
                var transM = MasterEntity as Torlatec.DataModel.TableTrans;
                if (transM != null)
                    _TableId = transM.UserFieldTableId();
            }
            else if (_TableId == TableHeader.CLASS_ID)
            {
                var tabHeaderM = MasterEntity as Torlatec.DataModel.TableHeader;
                if (tabHeaderM !=  null)
                    _TableId = tabHeaderM.ClassIdForTableData();
            }
        }


        /// <summary>
        /// Resolves a field name to a column index. The company's own lookup is asked first, and
        /// only a negative result falls through to dlgGetUserFieldIndex; -1 means not found. A zero
        /// company id throws, because no company can be looked up.
        /// </summary>
        public static int GetUserFieldIndex(int CompanyId, int TableId, String Name)
        {
            if (CompanyId == 0)
                throw new TorlatecException(string.Format("CompanyId not set for TableId={0}, Field={1} in call GetUserFieldIndex(). Call SetMaster(api) first", TableId, Name));

            var comp = Torlatec.DataModel.Company.Get(CompanyId);
            if (comp != null)
            {
                var index = comp.GetUserFieldIndex(TableId, Name);
                if (index >= 0)
                    return index;
            }
            if (dlgGetUserFieldIndex != null)
                return dlgGetUserFieldIndex(CompanyId, TableId, Name);
            return -1;
        }

        /// <summary>
        /// Returns null both when the name does not resolve and when the stored value itself is
        /// null.
        /// </summary>
        public static object GetUserField(int CompanyId, int TableId, TableFieldDataRow UserField, String Name)
        {
            int index = GetUserFieldIndex(CompanyId, TableId, Name);
            if (index < 0)
                return null;
            var value = UserField[index];
            return value;
        }

        /// <summary>
        /// Stores the value only when the name resolves, and returns false otherwise so the caller
        /// knows nothing was written.
        /// </summary>
        public static bool SetUserField(int CompanyId, int TableId, TableFieldDataRow UserField, String Name, object obj)
        {
            int index = GetUserFieldIndex(CompanyId, TableId, Name);
            if (index >= 0)
            {
                UserField[index] = obj;
                return true;
            }
            return false;
        }


        /// <summary>
        /// A field is editable only when none of Delete (1), Hide (4) and ReadOnly (8) is set; 13
        /// is their combined mask. Mandatory (2) does not affect it.
        /// </summary>
        public bool _IsEditable
        {
            get
            {
                return (_Flags & 13) == 0;
            }
        }
        public bool _Delete
        {
            get
            {
                return (_Flags & 1) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~1) | (value ? 1 : 0));
            }
        }
        public bool _Mandatory
        {
            get
            {
                return (_Flags & 2) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~2) | (value ? 2 : 0));
            }
        }
        public bool _Hide
        {
            get
            {
                return (_Flags & 4) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~4) | (value ? 4 : 0));
            }
        }
        public bool _ReadOnly
        {
            get
            {
                return (_Flags & 8) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~8) | (value ? 8 : 0));
            }
        }
        public bool _PrimaryKey
        {
            get
            {
                return (_Flags & 16) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~16) | (value ? 16 : 0));
            }
        }
        public bool _MultiLine
        {
            get
            {
                return (_Flags & 32) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~32) | (value ? 32 : 0));
            }
        }
        public bool _Unicode
        {
            get
            {
                return (_Flags & 64) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~64) | (value ? 64 : 0));
            }
        }
        /// <summary>
        /// This bit is inverted: a cleared bit 128 means null values are allowed, so a zeroed
        /// _Flags value allows them.
        /// </summary>
        public bool _NullValues
        {
            get
            {
                return (_Flags & 128) == 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~128) | (value ? 0 : 128));
            }
        }
        /// <summary>
        /// Two-bit value held in bits 8 and 9 (mask 768). The setter keeps value &amp; 3, so 5 is
        /// stored as 1. _DateType below packs bits 10 and 11 (mask 3072) the same way.
        /// </summary>
        public int _IntSize
        {
            get
            {
                return (_Flags & 768) >> 8;
            }
            set
            {
                _Flags = (short)((_Flags & ~768) | ((value & 3) << 8));
            }
        }
        public int _DateType
        {
            get
            {
                return (_Flags & 3072) >> 10;
            }
            set
            {
                _Flags = (short)((_Flags & ~3072) | ((value & 3) << 10));
            }
        }
        public bool _Math
        {
            get
            {
                return (_Flags & 4096) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~4096) | (value ? 4096 : 0));
            }
        }
        public bool _MultiSelection
        {
            get
            {
                return (_Flags & 8192) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~8192) | (value ? 8192 : 0));
            }
        }
        public bool _HideInGrid
        {
            get
            {
                return (_Flags & 16388) != 0;
            }
            set
            {
                _Flags = (short)((_Flags & ~16384) | (value ? 16384 : 0));
            }
        }

        /// <summary>
        /// Once the other field has both a table id and a field number, equality is decided by
        /// those two values; otherwise only the same instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            TableField other = obj as TableField;
            if (other != null && other._TableId != 0 && other._FieldNo != 0)
                return _TableId == other._TableId && _FieldNo == other._FieldNo;
            return this == other;
        }
        /// <summary>
        /// Example: table 5, field 3 gives 5 * (1 + 3) = 20. The added 1 keeps a field number of 0
        /// from zeroing the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _TableId * (1 + _FieldNo);
        }

        public Type BaseEntityType()
        {
            return typeof(TableField);
        }

        /// <summary>
        /// Picks the stream layout a client can read: below 64 gives 2, 64 to 79 gives 3, 80 to 87
        /// gives 4, and 88 or above gives 5.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 88)
            {
                if (ClientAPIVersion < 80)
                {
                    if (ClientAPIVersion < 64)
                        return 2;
                    else
                        return 3;
                }
                else
                    return 4;
            }
            else
                return 5;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// From version 4, a leading presence byte marks the optional members: 1 prompt, 2 format,
        /// 4 group name, 8 referenced table, 16 length, 32 max width and 64 order. Older versions
        /// write no presence byte and imply bits 1 to 16. Example: version 5 with only a prompt and
        /// a length gives 1 | 16 = 17.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {

            int implicitFlags = 0;
            if (SaveVersion >= 4)
            {
                if (_Prompt != null)
                    implicitFlags |= 1;
                if (_Format != null)
                    implicitFlags |= 2;
                if (_GroupName != null)
                    implicitFlags |= 4;
                if (_RefTable != null)
                    implicitFlags |= 8;
                if (Streaming.HasValue(_Length))
                    implicitFlags |= 16;
                if (Streaming.HasValue(_MaxWidth))
                    implicitFlags |= 32;
                // The order bit is set only when saving version 5, so a version 4 stream never
                // carries the order byte.
                if (Streaming.HasValue(_Order))
                    if (SaveVersion >= 5)
                        implicitFlags |= 64;
                w.write((Byte)implicitFlags);
            }
            else
            {
                implicitFlags = 1 | 2 | 4 | 8 | 16;
            }

            w.writeNum(_TableId);
            StreamingManager.writeShortId(_FieldNo, w);
            // Version 3 and later store the full flags as a number, followed by the length when
            // bit 16 is set. Version 2 stores only the low byte of _Flags, so options from bit 256
            // upward are not kept.
            if (SaveVersion >= 3)
            {
                w.writeNum(_Flags);
                if ((implicitFlags & 16) != 0)
                    Streaming.writeNum(_Length, w);
            }
            else
                w.write((Byte)_Flags);

            // Spaces in the name are written as underscores, and a null name is written as a
            // single zero byte.
            if (_Name != null)
                w.write(_Name.Replace(' ', '_'));
            else
                w.writeByte0();
            if ((implicitFlags & 1) != 0)
                w.write(_Prompt);
            if ((implicitFlags & 2) != 0)
                w.write(_Format);
            if ((implicitFlags & 4) != 0)
                w.write(_GroupName);
            if ((implicitFlags & 8) != 0)
                w.write(_RefTable);
            if ((implicitFlags & 32) != 0)
                Streaming.writeNum(_MaxWidth, w);
            if ((implicitFlags & 64) != 0)
                w.write(_Order);
            w.write((byte)_FieldType);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 2 to 5 are accepted; any other version goes to VersionException.Exit.
            if (SavedWithVersion < 2 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);
            int implicitFlags = 0;
            // The presence byte exists only from version 4. Older streams imply bits 1 to 16
            // exactly as saveFields does, so the reads below mirror the write order member for
            // member.
            if (SavedWithVersion >= 4)
                implicitFlags = r.readByte();
            else
                implicitFlags = 1 | 2 | 4 | 8 | 16;

            _CompanyId = r.CompanyId;
            _TableId = (Int32)r.readNum();
            _FieldNo = StreamingManager.readShortId(r);
            if (SavedWithVersion >= 3)
            {
                _Flags = (Int16)r.readNum();
                if ((implicitFlags & 16) != 0)
                    _Length = Streaming.readNum16Null(r);
            }
            else
                _Flags = r.readByte();

            _Name = Streaming.readString(r, 20);
            if ((implicitFlags & 1) != 0) _Prompt = Streaming.readString(r, 50);
            if ((implicitFlags & 2) != 0) _Format = Streaming.readString(r, 200);
            if ((implicitFlags & 4) != 0) _GroupName = Streaming.readString(r, 30);
            if ((implicitFlags & 8) != 0) _RefTable = Streaming.readString(r, 30);
            if ((implicitFlags & 32) != 0) _MaxWidth = Streaming.readNum16Null(r);
            if ((implicitFlags & 64) != 0) _Order = Streaming.readByteNull(r);
            _FieldType = (CustomTypeCode)(r.readByte());
        }

        internal byte fieldtype
        {
            get
            {
                return (Byte)_FieldType;
            }
        }

        /// <summary>
        /// Maps the field type to the CLR type of its values. Currency and price map to double,
        /// percent to float, integer and timestamp to long, and date and time to DateTime. Any
        /// unlisted type maps to string.
        /// </summary>
        public Type PropertyType
        {
            get {
                switch (_FieldType)
                {
                    case CustomTypeCode.TypeString:
                    case CustomTypeCode.TypeHtml:
                        return typeof(string);
                    case CustomTypeCode.TypeCurrency:
                        return typeof(double);
                    case CustomTypeCode.TypePrice:
                        return typeof(double);
                    case CustomTypeCode.TypeBool:
                        return typeof(bool);
                    case CustomTypeCode.TypeDate:
                    case CustomTypeCode.TypeTime:
                        return typeof(DateTime);
                    case CustomTypeCode.TypeInt:
                    case CustomTypeCode.TypeTimeStamp:
                        return typeof(long);
                    case CustomTypeCode.TypePercent:
                        return typeof(float);
                    default:
                        return typeof(string);
                }
            }
        }

        /// <summary>
        /// Copies user-field values between two records whose field definitions may differ. For
        /// each target field it takes the first source field with the same type and name, or with
        /// the same non-null prompt, and a null source value leaves the target untouched. Returns
        /// true if any value was copied, and false at once when the source record is null or either
        /// record has no field definitions.
        /// </summary>
        public static bool SetUserFieldsFromRecord(ITableFieldData fromRecord, ITableFieldData ToRecord)
        {
            var fields1 = fromRecord?.UserFieldDef();
            if (fields1 == null)
                return false;
            var fields2 = ToRecord.UserFieldDef();
            if (fields2 == null)
                return false;

            bool changed = false;
            System.Reflection.MethodInfo NotifyMethod = null;
            object[] NotifyParms = null;

            for (int nf = 0; nf < fields2.Length; nf++)
            {
                var f2 = fields2[nf];

                for (int oi = 0; oi < fields1.Length; oi++)
                {
                    var f1 = fields1[oi];

                    if ((f1._FieldType == f2._FieldType && f1._Name == f2._Name) || (f1._Prompt != null && f1._Prompt == f2._Prompt))
                    {
                        var value = fromRecord.GetUserFieldIdx(oi);
                        if (value == null)
                            break;

                        ToRecord.SetUserFieldIdx(nf, value);
                        changed = true;

                        // NotifyPropertyChanged is found by reflection on the first copied value
                        // and then reused. If the target type lacks that method, values are still
                        // copied but no notification is raised.
                        if (NotifyMethod == null)
                        {
                            NotifyMethod = ToRecord.GetType().GetMethod("NotifyPropertyChanged");
                            if (NotifyMethod != null)
                                NotifyParms = new object[1];
                        }
                        if (NotifyMethod != null)
                        {
                            // Raises a change for the whole user-field collection and then one for
                            // the specific field name, reusing one argument array.
                            NotifyParms[0] = "UserField";
                            NotifyMethod.Invoke(ToRecord, NotifyParms);
                            NotifyParms[0] = f2._Name;
                            NotifyMethod.Invoke(ToRecord, NotifyParms);
                        }
                        break;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// The allowed values come from EnumLst when it is set; otherwise _Format is split on
        /// IdObject.SemicolonArr. The result is null when both are null.
        /// </summary>
        private string[] getArray()
        {
            return EnumLst ?? _Format?.Split(IdObject.SemicolonArr);
        }

        /// <summary>
        /// Reads a length-prefixed string. When its text equals an entry of the value list, the
        /// method returns that entry's own instance instead of a new string; for example, with
        /// entries Open and Closed and stream text Closed, the list's Closed string is returned. A
        /// zero length returns null.
        /// </summary>
        unsafe internal string GetInstance(Unistream r)
        {
            var startPos = r.position;
            var count = r.Read7BitEncodedInt();
            if (count == 0)
                return null;

            // Lengths above 10000 skip the stack buffer: the reader is rewound to the length
            // prefix and the ordinary readString performs the whole read.
            if (count > 10000)
            {
                r.Position = startPos;
                return r.readString();
            }

            int index;
            char* charPtr = stackalloc char[count];
            bool foundUtf8 = false;

            // Each byte is first stored as a char, and any byte above 127 marks the text as UTF-8
            // that needs decoding.
            for (index = 0; index < count; index++)
            {
                Char ch = (char)r.readByte();
                charPtr[index] = ch;
                if (ch > 127)
                    foundUtf8 = true;
            }

            if (foundUtf8) // found utf8, needs to convert to proper unicode string
            {
                byte* bytes = stackalloc byte[count];
                for (index = 0; index < count; index++)
                    bytes[index] = (byte)charPtr[index];
                // Decoding writes back into the same char buffer and reduces count to the number
                // of chars produced; the two bytes of one accented letter become a single char.
                count = System.Text.Encoding.UTF8.GetChars(bytes, count, charPtr, count);
            }

            var arr = getArray();
            if (arr != null)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    string keystr = arr[i];
                    if (keystr.Length == count)
                    {
                        for (index = 0; index < count; index++)
                            if (keystr[index] != charPtr[index])
                                break;

                        if (index == count)
                            return keystr;
                    }
                }
            }

            // no match in list, create a new string
            return new string(charPtr, 0, count);

        }

        /// <summary>
        /// Returns the list's instance of an equal string, or the given string itself when the list
        /// is null or has no match.
        /// </summary>
        internal string GetInstance(string keystr)
        {
            var arr = getArray();
            if (arr != null)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    string s = arr[i];
                    if (s == keystr)
                        return s;
                }
            }
            return keystr;
        }

        /// <summary>
        /// The company id can be set only while it is still zero; later assignments are ignored.
        /// </summary>
        public int CompanyId
        {
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }
        public int TableId
        {
            get { return _TableId; }
        }
        public int FieldNo
        {
            get { return _FieldNo; }
        }
    }
}
