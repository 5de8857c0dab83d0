/*
 * A time journal line for one employee: date, payroll category, project, task, transaction type,
 * travel addresses and an amount for each of seven days. Its master is an Employee, though
 * SetMaster also accepts a Project. From stream version 3, each line starts with a bit mask naming
 * the fields that follow. When the writer's clientParm holds the previously saved line, only
 * fields that differ from it are sent, and on load the missing fields are copied from the line in
 * the reader's clientParm. Both sides then store the current line in clientParm, so lines must be
 * read in the same order they were written.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Attributes;

namespace Torlatec.DataModel
{
    public class TMJournalLine : TorlatecChildEntity
    {
        int _CompanyId;

        protected internal int _RowId; // PK // AI 

        public DateTime _Date; // PK, index

        public float _LineNumber; // NOT NULL, default 0
        public int _JournalPostedId; // ref no

        public string _Text;

        [Key]
        [ForeignKey(typeof(Employee))]
        public string _Employee;
        [Key]
        [ForeignKey(typeof(EmpPayrollCategory))]
        public string _PayrollCategory;
        [ForeignKey(typeof(Project))]
        public string _Project;
        [Key]
        [ForeignKey(typeof(GLTransType))]
        public string _TransType;

        [Key]
        public string _Task; // index

        public string _WorkSpace;

        public string _AddressFrom;
        public string _AddressTo;
        public string _VechicleRegNo;

        [SQLType(SQLColumnType.MONEY)]
        public double _Day1; // NOT NULL, default 0
        [SQLType(SQLColumnType.MONEY)]
        public double _Day2; // NOT NULL, default 0
        [SQLType(SQLColumnType.MONEY)]
        public double _Day3; // NOT NULL, default 0
        [SQLType(SQLColumnType.MONEY)]
        public double _Day4; // NOT NULL, default 0
        [SQLType(SQLColumnType.MONEY)]
        public double _Day5; // NOT NULL, default 0
        [SQLType(SQLColumnType.MONEY)]
        public double _Day6; // NOT NULL, default 0
        [SQLType(SQLColumnType.MONEY)]
        public double _Day7; // NOT NULL, default 0

        byte _Flags;
        /// <summary>
        /// The employee number is the master key, so a line counts as attached once
        /// Streaming.HasValue accepts _Employee.
        /// </summary>
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Employee);
        }

        public Type GetMaster()
        {
            return typeof(Employee);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // The company id always comes from the master. An Employee sets _Employee, resets
            // _RowId to 0 and returns; a Project only sets _Project and keeps the employee and row
            // id.
            _CompanyId = MasterEntity.CompanyId;

            var Emp = MasterEntity as Employee;
            if (Emp != null)
            {
                _Employee = Emp._Number;
                _RowId = 0;
                return;
            }

            var proj = MasterEntity as Project;
            if (proj != null)
                _Project = proj._Number;
        }
        /// <summary>
        /// Bits 0 and 1 of _Flags hold the registration type; the setter masks the value with 3, so
        /// 5 would be stored as 1.
        /// </summary>
        public RegistrationType _RegistrationType { get { return (RegistrationType)(_Flags & 3); } set { _Flags = (byte)((_Flags & ~3) | ((int)value & 3)); } }
        /// <summary>
        /// Stored inverted in bit 4: a clear bit means invoiceable, so a line whose flags are all
        /// zero is invoiceable.
        /// </summary>
        public bool _Invoiceable { get { return (_Flags & 16) == 0; } set { _Flags = (byte)((_Flags & ~16) | (value ? 0 : 16)); } }
        /// <summary>
        /// Bit 5 of _Flags, set when true.
        /// </summary>
        public bool _CopyLine { get { return (_Flags & 32) != 0; } set { _Flags = (byte)((_Flags & ~32) | (value ? 32 : 0)); } }
        public Type BaseEntityType()
        {
            return typeof(TMJournalLine);
        }
        public override bool Equals(object obj)
        {
            var other = obj as TMJournalLine;
            if (other != null)
            {
                // Lines with a row id compare by row id alone. Two unsaved lines compare by line
                // number, date, employee, project, payroll category, transaction type and text,
                // and must then also pass base.Equals.
                if (other._RowId != 0 || _RowId != 0)
                    return other._RowId == _RowId;
                else if (_LineNumber == other._LineNumber && _Date == other._Date && _Employee == other._Employee && _Project == other._Project &&
                    _PayrollCategory == other._PayrollCategory && _TransType == other._TransType && _Text == other._Text)
                    return base.Equals(obj);
                else
                    return false;
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Unsaved lines all hash to 0, which stays consistent with Equals, since it matches
            // unsaved lines only by their field values.
            return _RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            // API 88 and up gets 3, 81 to 87 gets 2, and below 81 gets 1. saveFields only tells
            // version 3 apart from the rest, so versions 1 and 2 produce the same layout.
            if (ClientAPIVersion >= 88)
                return 3;
            if (ClientAPIVersion < 81)
                return 1;
            return 2;
        }

        public int ClassId()
        {
            return 229;
        }

        /// <summary>
        /// One bit per optional field in the saved mask; 128 and 2048 are not assigned. The bit
        /// values only mark presence, while the write order is fixed in saveFields.
        /// </summary>
        [Flags]
        enum WageType
        {
            Date = 1,
            Project = 2,
            EmpPayrollCategory = 4,
            WorkSpace = 8,
            Employee = 16,
            GLTransType = 32,
            Task = 64,
            AddressFrom = 256,
            AddressTo = 512,
            Vehicle = 1024,
            Day1 = 4096,
            Day2 = 8192,
            Day3 = 16384,
            Day4 = 32768,
            Day5 = 65536,
            Day6 = 131072,
            Day7 = 262144,
        }

        /// <summary>
        /// Fixed mask for versions 1 and 2: every optional field except WorkSpace, so those
        /// versions neither write nor read a workspace.
        /// </summary>
        static int SaveClientMask = (int)WageType.Date | (int)WageType.Project | (int)WageType.EmpPayrollCategory | (int)WageType.Employee | (int)WageType.GLTransType | (int)WageType.Task | (int)WageType.Day1 | (int)WageType.Day2 | (int)WageType.Day3 | (int)WageType.Day4 | (int)WageType.Day5 | (int)WageType.Day6 | (int)WageType.Day7 | (int)WageType.AddressFrom | (int)WageType.AddressTo | (int)WageType.Vehicle;

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            var wOrg = w.clientParm as TMJournalLine;
            // Day amounts are flagged only when Util.HasValue accepts them; the loader sets
            // unflagged days to 0 rather than copying them from the previous line.
            int saveMask = 0;
            if (Util.HasValue(_Day1)) saveMask |= (int)WageType.Day1;
            if (Util.HasValue(_Day2)) saveMask |= (int)WageType.Day2;
            if (Util.HasValue(_Day3)) saveMask |= (int)WageType.Day3;
            if (Util.HasValue(_Day4)) saveMask |= (int)WageType.Day4;
            if (Util.HasValue(_Day5)) saveMask |= (int)WageType.Day5;
            if (Util.HasValue(_Day6)) saveMask |= (int)WageType.Day6;
            if (Util.HasValue(_Day7)) saveMask |= (int)WageType.Day7;
            // Delta branch, taken whenever clientParm holds a previous line, whatever SaveVersion
            // is. For example, a line with the same date and employee as the previous line but a
            // new project gets the Project and Task bits and no Date or Employee bits.
            if (wOrg != null)
            {
                // The next line saved on this writer is compared against this one.
                w.clientParm = this;
                if (_Date != wOrg._Date)
                    saveMask |= (int)WageType.Date;
                // A project change also forces the task to be written, even if the task string is
                // unchanged.
                if (_Project != wOrg._Project)
                    saveMask |= (int)(WageType.Project | WageType.Task);
                if (_PayrollCategory != wOrg._PayrollCategory)
                    saveMask |= (int)WageType.EmpPayrollCategory;
                if (_WorkSpace != wOrg._WorkSpace)
                    saveMask |= (int)WageType.WorkSpace;
                if (_Employee != wOrg._Employee)
                    saveMask |= (int)WageType.Employee;
                if (_TransType != wOrg._TransType)
                    saveMask |= (int)WageType.GLTransType;
                if (_Task != wOrg._Task)
                    saveMask |= (int)WageType.Task;
                if (_Task != wOrg._Task)
                    saveMask |= (int)WageType.Task;
                if (_AddressFrom != wOrg._AddressFrom)
                    saveMask |= (int)WageType.AddressFrom;
                if (_AddressTo != wOrg._AddressTo)
                    saveMask |= (int)WageType.AddressTo;
                if (_VechicleRegNo != wOrg._VechicleRegNo)
                    saveMask |= (int)WageType.Vehicle;
                w.writeNum(saveMask);
            }
            else if (SaveVersion >= 3)
            {
                // First line on a version 3 stream: the date and employee are always sent, and the
                // other strings only when non-null. On load, absent fields keep the values already
                // in the object being loaded.
                w.clientParm = this;
                saveMask |= (int)(WageType.Date | WageType.Employee);
                if (_Project != null)
                {
                    if (_Task == null)
                        saveMask |= (int)WageType.Project;
                    else
                        saveMask |= (int)(WageType.Project | WageType.Task);
                }
                if (_Task != null)
                    saveMask |= (int)WageType.Task;
                if (_PayrollCategory != null)
                    saveMask |= (int)WageType.EmpPayrollCategory;
                if (_WorkSpace != null)
                    saveMask |= (int)WageType.WorkSpace;
                if (_TransType != null)
                    saveMask |= (int)WageType.GLTransType;
                if (_AddressFrom != null)
                    saveMask |= (int)WageType.AddressFrom;
                if (_AddressTo != null)
                    saveMask |= (int)WageType.AddressTo;
                if (_VechicleRegNo != null)
                    saveMask |= (int)WageType.Vehicle;
                w.writeNum(saveMask);
            }
            else
                saveMask = SaveClientMask;
            // Versions 1 and 2 write no mask and use the fixed one, so every day amount is
            // written, zero or not. Row id, flags, line number, text and posted journal id are
            // always written; the rest follow the mask in an order that loadFields mirrors
            // exactly.
            w.writeNum(_RowId);

            if ((saveMask & (int)WageType.Date) != 0) Streaming.writeSmallDate(_Date, w);
            w.write(_Flags);
            w.write(_LineNumber);
            w.write(_Text);
            if ((saveMask & (int)WageType.Day1) != 0) Streaming.writeMoney(_Day1, w);
            if ((saveMask & (int)WageType.Day2) != 0) Streaming.writeMoney(_Day2, w);
            if ((saveMask & (int)WageType.Day3) != 0) Streaming.writeMoney(_Day3, w);
            if ((saveMask & (int)WageType.Day4) != 0) Streaming.writeMoney(_Day4, w);
            if ((saveMask & (int)WageType.Day5) != 0) Streaming.writeMoney(_Day5, w);
            if ((saveMask & (int)WageType.Day6) != 0) Streaming.writeMoney(_Day6, w);
            if ((saveMask & (int)WageType.Day7) != 0) Streaming.writeMoney(_Day7, w);
            if ((saveMask & (int)WageType.Employee) != 0) w.write(_Employee);
            if ((saveMask & (int)WageType.EmpPayrollCategory) != 0) w.write(_PayrollCategory);
            if ((saveMask & (int)WageType.WorkSpace) != 0) w.write(_WorkSpace);
            if ((saveMask & (int)WageType.Project) != 0) w.write(_Project);
            if ((saveMask & (int)WageType.GLTransType) != 0) w.write(_TransType);
            w.writeNum(_JournalPostedId);
            if ((saveMask & (int)WageType.Task) != 0) w.write(_Task);
            if ((saveMask & (int)WageType.AddressFrom) != 0) w.write(_AddressFrom);
            if ((saveMask & (int)WageType.AddressTo) != 0) w.write(_AddressTo);
            if ((saveMask & (int)WageType.Vehicle) != 0) w.write(_VechicleRegNo);
        }


        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            TMJournalLine wOrg;
            int loadMask;
            // Version 3 is the only accepted value above 2, and this line is stored in clientParm
            // before the mask is read, ready for the next line.
            if (SavedWithVersion >= 3)
            {
                if (SavedWithVersion != 3)
                    VersionException.Exit(this, SavedWithVersion);
                // With no previous line, absent fields are assigned from this object itself, so
                // they keep whatever values it already held.
                wOrg = r.clientParm as TMJournalLine ?? this;
                r.clientParm = this;
                loadMask = (int)r.readNum();
            }
            else
            {
                if (SavedWithVersion < 1)
                    VersionException.Exit(this, SavedWithVersion);
                // Versions 1 and 2 read with the fixed mask and have no previous line to copy
                // from.
                wOrg = this;
                loadMask = SaveClientMask;
            }

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Each absent key field takes the previous line's value; for example, a line saved
            // without the Date bit gets the date of the line loaded just before it.
            if ((loadMask & (int)WageType.Date) != 0) _Date = Streaming.readSmallDate(r); else _Date = wOrg._Date;
            _Flags = r.readByte();
            _LineNumber = r.readSingle();
            _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            if ((loadMask & (int)WageType.Day1) != 0) _Day1 = Streaming.readMoney32Null(r); else _Day1 = 0;
            if ((loadMask & (int)WageType.Day2) != 0) _Day2 = Streaming.readMoney32Null(r); else _Day2 = 0;
            if ((loadMask & (int)WageType.Day3) != 0) _Day3 = Streaming.readMoney32Null(r); else _Day3 = 0;
            if ((loadMask & (int)WageType.Day4) != 0) _Day4 = Streaming.readMoney32Null(r); else _Day4 = 0;
            if ((loadMask & (int)WageType.Day5) != 0) _Day5 = Streaming.readMoney32Null(r); else _Day5 = 0;
            if ((loadMask & (int)WageType.Day6) != 0) _Day6 = Streaming.readMoney32Null(r); else _Day6 = 0;
            if ((loadMask & (int)WageType.Day7) != 0) _Day7 = Streaming.readMoney32Null(r); else _Day7 = 0;
            if ((loadMask & (int)WageType.Employee) != 0) _Employee = Streaming.ReadKeyStr(r, typeof(Employee)); else _Employee = wOrg._Employee;
            if ((loadMask & (int)WageType.EmpPayrollCategory) != 0) _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory)); else _PayrollCategory = wOrg._PayrollCategory;
            if ((loadMask & (int)WageType.WorkSpace) != 0) _WorkSpace = Streaming.ReadKeyStr(r, typeof(Project)); else _WorkSpace = wOrg._WorkSpace;
            if ((loadMask & (int)WageType.Project) != 0) _Project = Streaming.ReadKeyStr(r, typeof(Project)); else _Project = wOrg._Project;
            if ((loadMask & (int)WageType.GLTransType) != 0) _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType)); else _TransType = wOrg._TransType;
            // Always present, between the transaction type and the task, as saveFields writes it.
            _JournalPostedId = (int)r.readNum();
            if ((loadMask & (int)WageType.Task) != 0) _Task = r.readString(_Task); else _Task = wOrg._Task;

            // The addresses are read with a limit argument of 200, and the vehicle registration
            // with 20.
            if ((loadMask & (int)WageType.AddressFrom) != 0) _AddressFrom = Streaming.readStringClientOrg(r, _AddressFrom, 200); else _AddressFrom = wOrg._AddressFrom;
            if ((loadMask & (int)WageType.AddressTo) != 0) _AddressTo = Streaming.readStringClientOrg(r, _AddressTo, 200); else _AddressTo = wOrg._AddressTo;
            if ((loadMask & (int)WageType.Vehicle) != 0) _VechicleRegNo = Streaming.readStringClientOrg(r, _VechicleRegNo, 20); else _VechicleRegNo = wOrg._VechicleRegNo;
        }
        /// <summary>
        /// Only the first non-zero company id sticks.
        /// </summary>
        public int CompanyId { set { if (_CompanyId == 0) _CompanyId = value; } get { return _CompanyId; } }
        public int RowId { get { return (_RowId); } set { _RowId = value;  } }
    }
}
