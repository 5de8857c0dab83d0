using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
#if CLIENT_TORLATEC || SERVER_TORLATEC
    public class ProjectOnAccountInvoiceLine : TorlatecChildEntity
    {
        int _CompanyId;
        int _RowId;
        public string _Project, _Item, _Employee, _Account;
        public double _Amount, _Completed, _CompletedNew;
        public string _Text, _Note;
        public float _LineNumber;


        #region properties

        public double _LineAmount { get { return GLVat.Round(_Amount * _Completed / 100.0d); } }
        public double _LineAmountNew { get { return GLVat.Round(_Amount * _CompletedNew / 100.0d); } }
        #endregion

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Project);
        }

        public Type GetMaster()
        {
            return typeof(Project);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as Project;
            if (m != null)
            {
                this._Project = m._Number;
            }
        }
        public Type BaseEntityType()
        {
            return typeof(ProjectOnAccountInvoiceLine);
        }
        public override bool Equals(object obj)
        {
            var other = obj as ProjectOnAccountInvoiceLine;
            if (other == null)
                return false;
            if (other._RowId != 0 && this._RowId != 0)
                return (this._RowId == other._RowId);
            return (_LineNumber == other._LineNumber) &&
                    (_Amount == other._Amount) &&
                    (_Project == other._Project) &&
                    (_Item == other._Item) &&
                    (_Employee == other._Employee) &&
                    (_Text == other._Text);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 52 ? 1 : 2;
        }
        public int ClassId() { return 119; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeString(_Project, w);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_Note, w);
            Streaming.writeMoney(_Completed, w);
            Streaming.writeMoney(_CompletedNew, w);
            w.write(_LineNumber);
            Streaming.writeString(_Text, w);
            Streaming.writeMoney(_Amount, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Project = Streaming.ReadKeyStr(r, typeof(Project));
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _Note = r.readString(1000);
            _Completed = Streaming.readMoney(r);
            _CompletedNew = Streaming.readMoney(r);
            _LineNumber = r.readSingle();
            _Text = r.readString(1000);
            _Amount = Streaming.readMoney(r);
        }

        public ProjectOnAccountInvoiceLine() { }

        public int CompanyId { 
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
#endif
}
