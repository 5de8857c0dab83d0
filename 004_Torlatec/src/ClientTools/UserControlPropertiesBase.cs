/*
 * Describes a control type and registers each instance, on construction, in two static lookups
 * shared by all subclasses: one keyed by control name and one by numeric id.
 */
using System;
using System.Collections.Generic;

namespace Torlatec.ClientTools
{
    public abstract class UserControlPropertiesBase
    {
        public readonly int ControlId;
        public readonly bool MultipleInstance;
        public readonly string Control;
        public readonly Type controlType;
        public readonly string DefaultHeader;
        public readonly string HeaderIcon;
        public bool isFloatable;
        /// <summary>
        /// Created lazily by the first constructor call with room for 600 entries; until then both
        /// maps are null and GetControlNames throws.
        /// </summary>
        public static Dictionary<string, UserControlPropertiesBase>  ControlList;
        public static Dictionary<int, UserControlPropertiesBase> ControlIdMap;

        public static IEnumerable<string> GetControlNames { get { return ControlList.Keys; } }
 
        public UserControlPropertiesBase(int ControlId, string Control, bool MultipleInstance, string DefaultHeader, Type type, string headerIcon)
        {
            this.ControlId = ControlId;
            this.Control = Control;
            this.MultipleInstance = MultipleInstance;
            this.DefaultHeader = DefaultHeader;
            this.controlType = type;
            this.HeaderIcon = headerIcon ?? string.Empty;
            if (ControlList == null)
            {
                ControlList = new Dictionary<string, UserControlPropertiesBase>(600);
                ControlIdMap = new Dictionary<int, UserControlPropertiesBase>(600);
            }
            // Dictionary.Add throws on a repeated name, so each name may be registered only once.
            ControlList.Add(Control, this);
            // An id of zero is never entered in the id map.
            if (ControlId != 0)
            {
                if (ControlIdMap.ContainsKey(ControlId))
                {
                    // A repeated nonzero id only shows a message box; the first registration stays
                    // in the map.
                    System.Windows.MessageBox.Show(string.Format("{0} has double Hashcode. change name", Control));
                }
                else 
                    ControlIdMap.Add(ControlId, this);
            }
        }
    }
}
