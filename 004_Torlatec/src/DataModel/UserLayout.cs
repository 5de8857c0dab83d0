using System;
using System.ServiceModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
#if !SILVERLIGHT
using Torlatec.ClientTools.Util;
using System.Windows;
using System.Windows.Markup;
using Torlatec.ClientTools.DataModel;
using Torlatec.DataModel;
#endif
using System.Xml.Serialization;
using Torlatec.API.Service;

namespace Torlatec.DataModel
{
    public class UserLayout : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        int _Uid;
        public string _Name;
        public string _SubName;
        public byte _LayoutType;
        byte _Flags;
        public const int CLASSID = 70;
        byte _ExtraLayout;
        public int _SubId;

        public Layouts LayoutTypeEnum { get { return (Layouts)_LayoutType; } set { _LayoutType = (byte)value; } }

        public bool _Default { get { return (_Flags & 0x1) != 0; } set { _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0)); } }
        public bool _Global { get { return (_Flags & 0x2) != 0; } set { _Flags = (byte)((_Flags & ~0x2) | (value ? 0x2 : 0)); } }
        public bool _Compressed { get { return (_Flags & 0x4) != 0; } set { _Flags = (byte)((_Flags & ~0x4) | (value ? 0x4 : 0)); } }
        public bool _AllUsers { get { return (_Flags & 0x8) != 0; } set { _Flags = (byte)((_Flags & ~0x8) | (value ? 0x8 : 0)); } }
        public byte[] _Layout;
        public byte[] _Data;

        public override bool Equals(object obj)
        {
            var l = obj as UserLayout;
            if (l != null && l._Uid != 0)
                return _Uid == l._Uid && _SubId == l._SubId && _LayoutType == l._LayoutType && _ExtraLayout == l._ExtraLayout && _Name == l._Name;
            return System.Object.ReferenceEquals(this, l);

        }
        public override int GetHashCode()
        {
            return _Uid * (_SubId + 1) * (_LayoutType+1) * (_ExtraLayout+1) * Util.GetHashCode(_Name);
        }

        public Type BaseEntityType() { return typeof(UserLayout); }
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }
        public int Version(int ClientAPIVersion) { return (ClientAPIVersion < 56 ? 2 : 3);}
        public int ClassId() { return CLASSID; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_Uid);
            Streaming.writeString(_Name, w);
            w.write(_Flags);
            w.write(_LayoutType);
            w.writeNum(_SubId);
            w.write(_ExtraLayout);
            Streaming.writeString(_SubName, w);
            Streaming.writeBytes(_Layout, w);
            if (SaveVersion >= 3)
                Streaming.writeBytes(_Data, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {            
            if (SavedWithVersion < 2 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Uid = (int)r.readNum();
            string name = r.readString(_Name);
            if (name != null)
                _Name = string.IsInterned(name) ?? name;
            _Flags = r.readByte();
            _LayoutType = r.readByte();
            _SubId = (int)r.readNum();
            _ExtraLayout = r.readByte();
            _SubName = Streaming.readString(r, _SubName, 50);
            _Layout = Streaming.readBytes(r);
            if (SavedWithVersion >= 3)
                _Data = Streaming.readBytes(r);
        }

        public void CopyFields(UserLayout CopyFrom)
        {
            _Uid = CopyFrom._Uid;
            _Name = CopyFrom._Name;
            _Flags = CopyFrom._Flags;
            _LayoutType = CopyFrom._LayoutType;
            _SubId = CopyFrom._SubId;
            _ExtraLayout = CopyFrom._ExtraLayout;
            _SubName = CopyFrom._SubName;
            _Layout = CopyFrom._Layout;
            _Data = CopyFrom._Data;
        }
        public UserLayout() { }
        public void SetMaster(BaseAPI api)
        {
            this.CompanyId = api.CompanyId;
            _Uid = api.session.Uid;
        }
        public int Uid { get { return _Uid; } }
        public byte ExtraLayout { get { return _ExtraLayout; } }
    }
}
