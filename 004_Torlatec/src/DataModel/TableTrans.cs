/*
 * Streams a dated row of a user transaction table, delta-encoded against the previous row in the
 * same stream. saveFields compares itself with the writer's clientParm and writes a difference
 * byte: 4 means table number, 2 master row, 1 date and 8 module id. Only the flagged fields
 * follow. loadFields copies unflagged fields from the reader's clientParm. Both sides then set
 * clientParm to the current row, so rows must be read in exactly the order they were written.
 * Custom fields are packed from userFields when that yields bytes; otherwise the raw _CustomFields
 * are written.
 */
using System;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class TableTrans : BaseUserTable, TorlatecChildEntity, ITableFieldData
    {
        public const int CLASS_ID = 400;
        
        public DateTime _Date;

        public Type BaseEntityType()
        {
            return typeof(TableTrans);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return CLASS_ID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int differences;
            int moduleId = 0;
            // The previous row written on this stream, or null for the first row.
            var lastobj = w.clientParm as TableTrans;
            if (lastobj != null)
            {
                // For example, a row with the same table and master row as the previous one but a
                // different date writes differences = 1 and only the date.
                differences = 0;
                if (lastobj._TableNo != this._TableNo)
                    differences |= 4;
                if (lastobj._MasterRow != this._MasterRow)
                    differences |= 2;
                if (lastobj._Date != this._Date)
                    differences |= 1;
            }
            else
            {
                // The first row writes all three fields and takes its company from the writer. If
                // it has no table number yet, _setTableNo assigns one, and a nonzero module id
                // result adds bit 8.
                differences = (4 | 2 | 1);
                _CompanyId = w.CompanyId;
                if (this._TableNo == 0)
                {
                    moduleId = _setTableNo();
                    if (moduleId != 0)
                        differences |= 8;
                }
            }
            w.write((byte)differences);
            w.writeNum(_RowId);

            if ((differences & 4) != 0)
                w.writeNum(_TableNo);

            if ((differences & 2) != 0)
                w.writeNum(_MasterRow);

            if ((differences & 1) != 0)
                w.writeSmallDate(_Date);

            // clientParm is updated before the module id and custom fields, so the next row
            // compares against this one.
            w.clientParm = this;

            // The module id follows the date, matching the position where loadFields checks bit 8.
            if (moduleId != 0)
                w.writeNum(moduleId);

            if (userFields != null)
            {
                // The packed buffer is released right after it is written. A null result falls
                // through to writing _CustomFields.
                var bytes = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (bytes != null)
                {
                    w.writeBytes(bytes);
                    bytes.Release();
                    return;
                }
            }
            w.writeBytes(_CustomFields);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            int differences = r.readByte();
            _RowId = (int)r.readNum();

            var lastobj = r.clientParm as TableTrans;
            // Each unflagged field is taken from the previous row read on this stream.
            if ((differences & 4) != 0)
                this._TableNo = (int)r.readNum();
            else
                this._TableNo = lastobj._TableNo;

            if ((differences & 2) != 0)
                this._MasterRow = (int)r.readNum();
            else
                this._MasterRow = lastobj._MasterRow;

            if ((differences & 1) != 0)
                this._Date = r.readSmallDate();
            else
                this._Date = lastobj._Date;

            if ((differences & 8) != 0)
            {
                // The module id is consumed only to keep the reader in step; its value is not
                // used.
                var ModuleId = (int)r.readNum();
            }

            // Master type and master table id are not streamed. They come from the previous row,
            // and only the first row resolves them through FindTableNo.
            if (lastobj != null)
            {
                _MasterType = lastobj._MasterType;
                _MasterTableId = lastobj._MasterTableId;
            }
            else
                FindTableNo();

            r.clientParm = this;
            // userFields is set to null when the read is for internal use or the bytes differ from
            // the held ones. Otherwise it is kept.
            _CustomFields = r.readBytes(_CustomFields, out var unchanged);
            if (r.InternalUse || !unchanged)
                userFields = null;
        }

        public TableTrans()
        {

        }
        public TableTrans(int TableId)
            : base(TableId)
        {
        }

        /// <summary>
        /// Date is marked as a key and labelled through GLDailyJournalText resources.
        /// </summary>
        [Key]
        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
        public DateTime Date
        {
            get
            {
                return _Date;
            }
            set
            {
                _Date = value;
            }
        }
    }
}
