/*
 * Shows a posted project journal record as a read-only client row, and provides a comparer that
 * orders such rows by descending row id. One stored reference id is split by reference type. It
 * appears as Journal when the type is Journal and as Employee when the type is Time, and the
 * matching client object is fetched through ClientHelper with the row's company id. Posting and
 * deletion times are converted to local time on every read. A deletion time equal to
 * DateTime.MinValue is shown as null, meaning not deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using System.Collections;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Orders posted journal rows newest first by RowId. Both arguments are cast to
    /// ProjectJournalPostedClient, so passing any other type throws InvalidCastException.
    /// </summary>
    public class ProjectJournalPostedClientSort : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // Subtracting x from y reverses the natural order. For x.RowId 9 and y.RowId 4 the
            // result is -5, so the row with id 9 sorts before the row with id 4.
            return ((ProjectJournalPostedClient)y).RowId - ((ProjectJournalPostedClient)x).RowId;
        }
    }

    /// <summary>
    /// The table flags forbid insert, update and delete, and most properties below expose only
    /// getters over the base-class fields.
    /// </summary>
    [ClientTable(LabelKey = "PostedJournals", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class ProjectJournalPostedClient : Torlatec.DataModel.PrJournalPosted
    {
        /// <summary>
        /// The sequence number shown to the user is the record's RowId, and it serves as the row
        /// key.
        /// </summary>
        [Display(Name = "SeqNumber", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public int SeqNumber { get { return RowId; } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(PrJournal))]
        [Display(Name = "Journal", ResourceType = typeof(GLDailyJournalText))]
        public string Journal { get { return _Reference == ProjectPostedJournalType.Journal ? _ReferenceId : null; } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee { get { return _Reference == ProjectPostedJournalType.Time ? _ReferenceId : null; } }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public int GLJournalPostedId { get { return _GLJournalPostedId; } }

        [Display(Name = "NumberSerie", ResourceType = typeof(GLDailyJournalText))]
        public string NumberSerie { get { return _NumberSerie; } }

        [Display(Name = "PostedOn", ResourceType = typeof(GLDailyJournalText))]
        public DateTime Posted { get { return base._Posted.ToLocalTime(); } }

        [Display(Name = "PostedBy", ResourceType = typeof(GLDailyJournalText))]
        public string PostedBy { get { return _PostedBy; } }

        [Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
        public int Voucher { get { return _Voucher; } }

        [Display(Name = "NumberOfLines", ResourceType = typeof(GLDailyJournalText))]
        public int Lines { get { return _Lines; } }

        [Display(Name = "Comment", ResourceType = typeof(GLDailyJournalText))]
        public string Comment { get { return _Comment; } }

        [Display(Name = "FromDate", ResourceType = typeof(GLDailyJournalText))]
        public DateTime DateMin { get { return _DateMin; } }

        [Display(Name = "ToDate", ResourceType = typeof(GLDailyJournalText))]
        public DateTime DateMax { get { return _DateMax; } }

        [Display(Name = "Deleted", ResourceType = typeof(GLDailyJournalText))]
        public DateTime? Deleted { get { return _Deleted == DateTime.MinValue ? null : (DateTime?)_Deleted.ToLocalTime(); } }

        [Display(Name = "DeletedBy", ResourceType = typeof(GLDailyJournalText))]
        public string DeletedBy { get { return _DeletedBy; } }

        /// <summary>
        /// Not backed by a base field. It holds whatever collection a caller assigns and is null
        /// until then.
        /// </summary>
        public IEnumerable<ProjectTransClient> Transactions { get; set; }

        [Reporting]
        public EmployeeClient EmployeeRef
        {
            get
            {
                // Looks up the employee only for Time references. For Journal references this
                // returns null without any lookup.
                if (_Reference == ProjectPostedJournalType.Time)
                    return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _ReferenceId);
                return null;
            }
        }
        [Reporting]
        public ProjectJournalClient JournalRef
        {
            get
            {
                // Mirrors EmployeeRef: only Journal references resolve to a journal client object.
                if (_Reference == ProjectPostedJournalType.Journal)
                    return ClientHelper.GetRefClient<ProjectJournalClient>(CompanyId, typeof(PrJournal), _ReferenceId);
                return null;
            }
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef
        {
            // Resolved through Global on every read, using the company id stored on the row.
            get { return Global.CompanyRef(CompanyId); }
        }
    }
}
