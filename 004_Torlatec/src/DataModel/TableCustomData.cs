/*
 * Abstract record of raw custom data bytes attached to one row of some table. SetMaster works out
 * from the master entity which table id and table row id to store. saveFields and loadFields
 * stream table id, table row id, module id, row id and data in that fixed order. The module id
 * comes from the subclass's _ModuleId on write and is discarded on read. Equality and hashing use
 * _RowId.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System.Collections.Concurrent;

namespace Torlatec.DataModel
{
    public abstract class TableCustomData : TorlatecChildEntity, TorlatecStreamableEntity, IRowId
    {
        public const int CLASS_ID = 257;

        int _CompanyId;
        int _RowId;
        public int _TableId;
        public int _TableRowId;
        public byte[] _Data;

        public abstract long _ModuleId { get; }

        public bool MasterIsSet() { return _TableId != 0; }

        public Type GetMaster()
        {
            return typeof(Company);
        }
        /// <summary>
        /// Copies the master's company and starts with the master's class id as table id. It then
        /// refines table id and row id for a few specific master classes. If a type cast fails, the
        /// class id is kept as the table id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;

            _TableId = MasterEntity.ClassId();
            // For a TableData master, both the user-field table id and the row id come from that
            // table.
            if (_TableId == 61)
            {
                var TblData = MasterEntity as TableData;
                if (TblData != null)
                {
                    _TableId = TblData.UserFieldTableId();
                    _TableRowId = TblData.RowId;
                    return;
                }
            }
            else if (_TableId == 64)
            {
                // For a TableHeader master, only the table id is replaced. _TableRowId is left as
                // it was.
                var THeader = MasterEntity as TableHeader;
                if (THeader != null)
                {
                    _TableId = THeader.ClassIdForTableData();
                    return;
                }
            }
            else if (_TableId == 187)
            {
                // For a campaign member, the row comes from _DCRowId and the table from _DCType.
                // Types 1 and 2 map to 50 and 51 (for example, 2 - 1 + 50 = 51), 3 maps to 184 and
                // 4 maps to 60. Any other type keeps 187.
                var crm = MasterEntity as CrmCampaignMember;
                if (crm != null)
                {
                    _TableRowId = crm._DCRowId;
                    byte DCType = (byte)crm._DCType;
                    switch (DCType)
                    {
                        case 1:
                        case 2: _TableId = DCType - 1 + 50; break;
                        case 3: _TableId = 184; break;
                        case 4: _TableId = 60; break;
                    }
                    return;
                }
            }
            else
            {
                // For any other master, the row id comes from IdKey first, then from IRowId. If it
                // is neither, the row id is left unchanged.
                var idKey = MasterEntity as IdKey;
                if (idKey != null)
                {
                    _TableRowId = idKey.RowId;
                    return;
                }

                var rw = MasterEntity as IRowId;
                if (rw != null)
                {
                    _TableRowId = rw.RowId;
                    return;
                }
            }
        }

        public Type BaseEntityType()
        {
            return typeof(TableCustomData);
        }

        /// <summary>
        /// Compares by _RowId when either side has a nonzero row id. Two unsaved records, both with
        /// row id 0, fall back to base equality.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as TableCustomData;
            if (other != null)
            {
                if ((other._RowId != 0) || (_RowId != 0))
                    return (_RowId == other._RowId);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return CLASS_ID;
        }

        /// <summary>
        /// The field order must match loadFields exactly, because the reader consumes values
        /// positionally.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_TableId);
            w.writeNum(_TableRowId);
            w.writeNum(_ModuleId);
            w.writeNum(_RowId);
            w.writeBytes(_Data);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the reader's context rather than the stream.
            _CompanyId = r.CompanyId;
            _TableId = (int)r.readNum();
            _TableRowId = (int)r.readNum();
            // The module id is read only to advance past it; its value is discarded.
            r.readNum(); // _ModuleId
            _RowId = (int)r.readNum();
            _Data = r.readBytes();
        }
     
        /// <summary>
        /// Write-once: ignored once a nonzero company is set.
        /// </summary>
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
        
        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                _RowId = value;
            }
        }
    }
}
