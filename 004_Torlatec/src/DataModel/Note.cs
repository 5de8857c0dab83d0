/*
 * Represents a note attached to a row of some other table, identified by table id, row id, user id
 * and creation time. `SetMaster` derives the target table and row from the master entity's class
 * id, with special handling for a company, user-defined table data, transactions and headers, and
 * CRM campaign members. `saveFields` and `loadFields` stream the fields in one fixed order and
 * accept only version 2. On load, an absent user name can keep the note's existing name.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class Note : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity        {
        protected internal Int32 _CompanyId;
        public Int32 _TableId;
        public Int32 _TableRowId;
        public Int32 _Uid;
        public DateTime _Created;
        private byte _Flags;
        public String _UserName;
        public String _Group;
        public String _Text;

        // User code begin: Torlatec.Client.DataModel.Note.CS
        public bool MasterIsSet()
        {
            // A note counts as attached only when both the table and the row are nonzero.
            return _TableId != 0 && _TableRowId != 0;
        }
        // User code end

        public Type GetMaster()
        {
            return typeof(Company);
        }

        /// <summary>
        /// The company id is copied first, whatever the master type; the table and row are then
        /// chosen by the master's class id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;

            // User code begin: Torlatec.Client.DataModel.Note.SetMaster
            var cls = ((TorlatecStreamableEntity)MasterEntity).ClassId();
            // When the master is a company, the note points at the company only if it has no table
            // yet, so a note already attached elsewhere keeps its target.
            if (cls == (int)CompanyLayout.Company) {
                if (_TableId == 0) {
                    _TableId = (int) CompanyLayout.Company;
                    _TableRowId = _CompanyId;
                }
                return;
            }
            // The master's class id is used as the table id by default. The branches below may
            // replace it, or they fall through and leave it in place.
            _TableId = cls;
            // If the master cannot be cast to `TableData`, the method ends with the class id as
            // the table and the row unchanged.
            if (_TableId == (int)CompanyLayout.TableData) {
                var td = MasterEntity as TableData;
                if (td != null) {
                    _TableId = td.UserFieldTableId();
                    _TableRowId = td.RowId;
                    return;
                }
            }
            else if (_TableId == (int)CompanyLayout.TableTrans) {
                var tt = MasterEntity as TableTrans;
                if (tt != null) {
                    _TableId = tt.UserFieldTableId();
                    _TableRowId = tt.RowId;
                    return;
                }
            }
            else if (_TableId == (int)CompanyLayout.TableHeader) {
                // A table header changes only the table id. The row id keeps whatever value it
                // already had.
                var th = MasterEntity as TableHeader;
                if (th != null) {
                    _TableId = th.ClassIdForTableData();
                    return;
                }
            }
            else if (_TableId == (int)CompanyLayout.CRMCampaignMember) {
                // For a campaign member, the row comes from the linked record and the table from
                // its type. A type not listed in the switch leaves the campaign member class id as
                // the table.
                var cm = MasterEntity as CrmCampaignMember;
                if (cm != null) {
                    _TableRowId = cm._DCRowId;
                    var dcType = (int)cm._DCType;
                    switch (dcType) {
                        case (int)DCTypes.Lead:
                        case (int)DCTypes.Debtor:
                            // Lead and Debtor map to consecutive table ids, with type value 1
                            // landing on `DebtorLead` itself.
                            _TableId = dcType + (int)CompanyLayout.DebtorLead - 1;
                            break;
                        case (int)DCTypes.Creditor:
                            _TableId = (int) CompanyLayout.Creditor;
                            break;
                        case (int)DCTypes.Contact:
                            _TableId = (int) CompanyLayout.CRMContacts;
                            break;
                    }
                    return;
                }
            }
            else {
                // For any other master, the row comes from `IdKey` first, then from `IRowId`. If
                // the master implements neither, the row is left unchanged.
                var idk = MasterEntity as IdKey;
                if (idk != null)
                    _TableRowId = idk.RowId;
                else {
                    var mrd = MasterEntity as IRowId;
                    if (mrd != null)
                        _TableRowId = mrd.RowId;
                }
            }
            // User code end
        }

        // User code begin: Torlatec.Client.DataModel.Note.CS

        // User code end

        public override bool Equals(Object obj)
        {
            // User code begin: Torlatec.Client.DataModel.Note.Equals
            Note x = (obj as Note);
            // Only the argument's user id is checked. When it is 0, the comparison falls back to
            // reference equality.
            if (x != null && x._Uid != 0)
                return _TableId == x._TableId && _TableRowId == x._TableRowId && _Uid == x._Uid && _Created == x._Created;
            return this == x;
            // User code end
        }
        public override int GetHashCode()
        {
            // The +1 terms stop a zero user id or a zero date hash from zeroing the product, but a
            // zero table or row still gives 0. The multiplication wraps silently in the default
            // unchecked context.
            return (_TableId * _TableRowId * (_Uid + 1) * (_Created.GetHashCode() + 1));
        }
        public Type BaseEntityType()
        {
            return typeof(Note);
        }
        public int Version(int ClientAPIVersion)
        {
            return 2;
        }
        public int ClassId()
        {
            return 67;
        }

        /// <summary>
        /// The write order must match `loadFields`; text comes before user name and group.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // User code begin: Torlatec.Client.DataModel.Note.beforesave

            // User code end

            Streaming.writeNum(_TableId, w);
            Streaming.writeNum(_TableRowId, w);
            Streaming.writeNum(_Uid, w);
            Streaming.writeSmallDateTime(_Created, w);
            w.write(_Flags);
            Streaming.writeString(_Text, w);
            Streaming.writeString(_UserName, w);
            Streaming.writeString(_Group, w);

            // User code begin: Torlatec.Client.DataModel.Note.aftersave
		
            // User code end
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Only version 2 is accepted, matching what `Version` always reports.
            if (SavedWithVersion != 2)
				VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _TableId = (Int32)r.readNum();
            _TableRowId = (Int32)r.readNum();
            _Uid = (Int32)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _Flags = r.readByte();
            _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            // A missing user name keeps the existing one, unless the note has no user id, in which
            // case the name is cleared.
            var uname = r.readString();
            if (uname != null)
                _UserName = uname;
            else if (_Uid == 0)
                _UserName = null;
            _Group = Streaming.ReadKeyStr(r, typeof(NoteGroup));

            // User code begin: Torlatec.Client.DataModel.Note.loadFields

            // User code end

            // User code begin: Torlatec.Client.DataModel.Note.afterloadfields

            // User code end

        }


        // User code begin: Torlatec.Client.DataModel.Note.CS

        public Note()
        {

        }

        // User code end 

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
