/*
 * Client views of change-log rows. TableFieldChangeLogClient shows one field's old and new value,
 * TableChangeLogClient shows one CRUD action on a row, and TableChangeLogTimeSort orders the
 * action log newest first. Both views find the logged row's key and name when they are read:
 * _TableId is mapped to a base type through Global.ClassId2BaseType, and ClientHelper is then
 * asked about that company's row. Times are compared as stored but displayed converted to local
 * time.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common.Utility;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
    public class TableFieldChangeLogClient : TableFieldChangeLog
    {
        [Display(Name="TableId",ResourceType=typeof(UserDocsClientText))]
        [Key]
        public int TableId
        {
            get { return _TableId;}
        }

        [Display(Name = "RowId", ResourceType = typeof(TableFieldChangeLogText))]
        [Key]
        public int TableRowId
        {
            get { return _TableRowId; }
        }

        [Display(Name="KeyStr", ResourceType=typeof(UserDocsClientText))]
        public string KeyStr 
        {
            // Returns null if the table id maps to no type or if the forced load returns no
            // record. Nothing is cached, so each read repeats the type mapping and the load.
            get { var type = Global.ClassId2BaseType(_TableId); return type != null ? ClientHelper.GetRefForceLoad(_CompanyId, type, _TableRowId)?.KeyStr : null; }
        }
     
        [NoSQL]
        [Display(Name="KeyName",ResourceType=typeof(UserDocsClientText))]
        public string KeyName 
        {
            // Follows the same path as KeyStr but returns the record's KeyName.
            get { var type = Global.ClassId2BaseType(_TableId); return type != null ? ClientHelper.GetRefForceLoad(_CompanyId, type, _TableRowId)?.KeyName : null; }
        }


        [Display(Name = "UpdatedAt", ResourceType = typeof(DCOrderText))]
        [Key]
        public DateTime Time
        {
            // Converts only for display. The sort comparer uses the raw _Time.
            get { return _Time.ToLocalTime(); }
        }

        [Display(Name = "Uid")]
        public int Uid
        {
            get { return _Uid; }
        }

        [Display(Name = "UserName", ResourceType = typeof(UserNotesClientText))]
        public string UserName
        {
            get { return _UserName; }
        }

        [Display(Name = "PropertyName", ResourceType = typeof(TableFieldChangeLogText))]
        public string PropName
        {
            get { return _PropName; }
        }

        [NoSQL]
        [Display(Name = "OldServerValue", ResourceType = typeof(TableFieldChangeLogText))]
        public string OldValue
        {
            // Returns the first non-zero typed slot, checking int, then double, then string. A
            // zero number counts as absent, so _OldInt=0, _OldDbl=0 and _OldStr="x" gives "x", and
            // _OldInt=5 gives the int text whatever the other slots hold.
            get
            {
                if (_OldInt != 0)
                    return Torlatec.Common.Utility.NumberConvert.ToString(_OldInt);
                if (_OldDbl != 0d)
                    return Convert.ToString(_OldDbl);
                return _OldStr;
            }
        }

        [NoSQL]
        [Display(Name = "NewServerValue", ResourceType = typeof(TableFieldChangeLogText))]
        public string NewValue
        {
            get
            {
                // Uses the same precedence as OldValue: a non-zero int first, then a non-zero
                // double, then the string.
                if (_NewInt != 0)
                    return Torlatec.Common.Utility.NumberConvert.ToString(_NewInt);
                if (_NewDbl != 0d)
                    return Convert.ToString(_NewDbl);
                return _NewStr;
            }
        }

        [JsonIgnore]
        public object CalculatedFields
        {
            // Returns the instance itself. JsonIgnore keeps this self-reference out of JSON
            // output.
            get { return this; }
        }
        [Reporting]
        public CompanyClient CompanyRef
        {
            get { return Global.CompanyRef(_CompanyId); }
        }

    }


    public class TableChangeLogTimeSort : System.Collections.IComparer
    {
        /// <summary>
        /// The arguments are swapped so that later times sort first. With x at 10:00 and y at 11:00
        /// the result is positive, so y goes before x. Both objects must be TableChangeLogClient or
        /// the cast throws.
        /// </summary>
        public int Compare(object x, object y)
        {
            return DateTime.Compare(((TableChangeLogClient)y)._Time, ((TableChangeLogClient)x)._Time);
        }
    }

    public class TableChangeLogClient : TableChangeLog
    {
        [Display(Name = "TableId", ResourceType = typeof(UserDocsClientText))]
        [Key]
        public int TableId
        {
            get { return _TableId; }
        }

        [Display(Name = "RowId", ResourceType = typeof(TableFieldChangeLogText))]
        [Key]
        public int TableRowId
        {
            get { return _TableRowId; }
        }

        [Display(Name = "KeyStr", ResourceType = typeof(UserDocsClientText))]
        public string KeyStr
        {
            // Unlike the field-change view, this asks ClientHelper.GetKey directly instead of
            // calling GetRefForceLoad. It still returns null when the table id maps to no type.
            get { var type = Global.ClassId2BaseType(_TableId); return type != null ? ClientHelper.GetKey(_CompanyId, type, _TableRowId) : null; }
        }

        [NoSQL]
        [Display(Name = "KeyName", ResourceType = typeof(UserDocsClientText))]
        public string KeyName
        {
            get { var type = Global.ClassId2BaseType(_TableId); return type != null ? ClientHelper.GetName(_CompanyId, type, _TableRowId) : null; }
        }


        [Display(Name = "UpdatedAt", ResourceType = typeof(DCOrderText))]
        [Key]
        public DateTime Time
        {
            get { return _Time.ToLocalTime(); }
        }

        [Display(Name = "Uid")]
        public int Uid
        {
            get { return _Uid; }
        }

        [Display(Name = "UserName", ResourceType = typeof(UserNotesClientText))]
        public string UserName
        {
            get { return _UserName; }
        }

        [AppEnum(EnumName = "CrudAction")]
        [Display(Name = "Operation", ResourceType = typeof(TableFieldChangeLogText))]
        public string Operation
        {
            // Turns the stored action number into its name from the CrudAction enum list.
            get { return AppEnums.CrudAction.ToString((int)_Action); }
        }

        [JsonIgnore]
        public object CalculatedFields
        {
            get { return this; }
        }

        [Reporting]
        public CompanyClient CompanyRef
        {
            get { return Global.CompanyRef(_CompanyId); }
        }
    }

}
