/*
 * Holds one user menu line for a company and converts it to and from the CustomWriter/CustomReader
 * stream. saveFields writes the fields in a fixed order, and loadFields reads them back in that
 * same order. Only data saved as version 1 is accepted. CompanyId is never written to the stream:
 * on load it is taken from the reader, and through the property it can be set only once.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// One line of a user-defined menu of a company (Company.userMenuDefs): where it sits in the
    /// module tree and ribbon, and the control it opens with its arguments.
    /// </summary>
    public class UserMenu : TorlatecBaseEntity
    {
        public const int CLASSID = 260;

        int _CompanyId;
        public byte _ModuleNode;
        public string _RibbonMenu;
        public string _ChildNode;
        public int _LineNumber;
        public string _Prompt;
        public byte _ControlType;
        public string _Control;
        public string _Args;
        public bool _Disable;
        public byte _MenuId;
        public int _OpenInCompanyId;
        public bool _OpenNewWindow;
        public bool _Expanded;

        /// <summary>
        /// The setter assigns only while the id is still 0, so the first nonzero company sticks.
        /// Later sets are ignored, for example 7 then 9 leaves 7; loadFields bypasses this by
        /// writing the field directly.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(UserMenu); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        /// <summary>
        /// The write order here must match the read order in loadFields field for field, or every
        /// later value is read into the wrong member.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_ModuleNode);
            w.write(_RibbonMenu);
            w.write(_ChildNode);
            // Integer fields go through writeNum and come back through readNum with an int cast;
            // bytes, strings and booleans use the typed write/read pairs.
            w.writeNum(_LineNumber);
            w.write(_Prompt);
            w.write(_ControlType);
            w.write(_Control);
            w.write(_Args);
            w.write(_Disable);
            w.write(_MenuId);
            w.writeNum(_OpenInCompanyId);
            w.write(_OpenNewWindow);
            w.write(_Expanded);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any saved version other than 1 is handed to VersionException.Exit together with this
            // entity.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The company comes from the reader's context, not from the stream.
            _CompanyId = r.CompanyId;
            _ModuleNode = r.readByte();
            _RibbonMenu = r.readString();
            _ChildNode = r.readString();
            _LineNumber = (int)r.readNum();
            _Prompt = r.readString();
            _ControlType = r.readByte();
            _Control = r.readString();
            _Args = r.readString();
            _Disable = r.readBoolean();
            _MenuId = r.readByte();
            _OpenInCompanyId = (int)r.readNum();
            _OpenNewWindow = r.readBoolean();
            _Expanded = r.readBoolean();
        }
    }
}
