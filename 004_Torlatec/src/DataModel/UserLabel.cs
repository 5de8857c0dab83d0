/*
 * Holds a user-defined text for a label in one language, identified by row id. CreateDictionary
 * turns a list of these into a label-to-text lookup for one language, using the comparer from
 * StringNoCaseCompare.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class UserLabel : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        private int _RowId;
        public Language _Language;
        public string _Label;
        public string _Text;

        /// <summary>
        /// Makes two backward passes. The first counts matches, to size the dictionary and to
        /// return null when the language has none. The second adds entries and skips labels that
        /// are already present. So when two entries have the same label, the one later in the list
        /// wins. A null label throws from Dictionary.
        /// </summary>
        public static Dictionary<string, string> CreateDictionary(Language lan, List<UserLabel> lst)
        {
            int count = lst.Count;
            int matches = 0;
            int i = count;
            while (--i >= 0)
            {
                if (lst[i]._Language == lan)
                    matches++;
            }
            if (matches == 0)
                return null;

            var dict = new Dictionary<string, string>(matches, StringNoCaseCompare.GetCompare());
            i = count;
            while (--i >= 0)
            {
                var rec = lst[i];
                if (rec._Language == lan && !dict.ContainsKey(rec._Label))
                    dict.Add(rec._Label, rec._Text);
            }
            return dict;
        }

        public Type BaseEntityType()
        {
            return typeof(UserLabel);
        }

        public override bool Equals(object obj)
        {
            var instance = obj as UserLabel;
            // If either side has a row id, equality is by row id; otherwise the comparison falls
            // back to ==.
            if (instance != null && ((instance._RowId != 0) || (_RowId != 0)))
                return _RowId == instance._RowId;
            return this == instance;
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
            return 254;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            // The language is written as one byte, so its values must fit in 0–255.
            w.write((byte)_Language);
            w.writeString(_Label);
            w.writeString(_Text);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Language = (Language)r.readByte();
            string tmp = r.readStringClientOrg(_Label, 30);
            if (tmp != null)
                _Label = string.IsInterned(tmp) ?? tmp;
            _Text = r.readStringClientOrg(_Text, 500);
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        /// <summary>
        /// Unlike CompanyId, RowId always assigns.
        /// </summary>
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
