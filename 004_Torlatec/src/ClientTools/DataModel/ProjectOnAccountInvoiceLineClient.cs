/*
 * Wraps a project on-account invoice line for editing and raises PropertyChanged for each changed
 * field and for the display properties that depend on it. Item names, employee names, the Text
 * fallback and the reporting references are all looked up through ClientHelper with the row's
 * company id. Completed, LineAmount and LineAmountNew are read-only here. The CompletedNew and
 * Amount setters also announce LineAmountNew so that bound views re-read it, while its value still
 * comes straight from the base field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using Torlatec.Common.Attributes;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    public class ProjectOnAccountInvoiceLineClient : ProjectOnAccountInvoiceLine, INotifyPropertyChanged
    {
        /// <summary>
        /// The row key is the record's RowId. NoSQL marks it as a client-side property.
        /// </summary>
        [Key]
        [NoSQL]
        public int PrimaryKey1Id { get { return RowId; } }

        [StringLength(1000)]
        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string Text
        {
            get
            {
                // When no text of its own is stored, the line shows the item's name instead. For
                // example, _Text null and _Item set to a known item number returns that item's
                // name. Setting Text back to null restores this fallback.
                if (_Text == null && _Item != null)
                    return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item);
                return _Text;
            }
            // Notifies on every assignment, even when the value has not changed.
            set { _Text = value; NotifyPropertyChanged("Text"); }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Key]
        [Required]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        public string Project
        {
            get { return _Project; }
            set
            {
                // Raises PropertyChanged only on a real change, judged by string equality, so
                // assigning the same project number is silent.
                if (_Project != value)
                {
                    _Project = value;
                    NotifyPropertyChanged("Project");
                }
            }
        }

        [Display(Name = "Completed", ResourceType = typeof(ProjectOnAccountInvoiceLineText))]
        public double Completed { get { return _Completed; } }

        [Display(Name = "CompletedNew", ResourceType = typeof(ProjectOnAccountInvoiceLineText))]
        public double CompletedNew { get { return _CompletedNew; } set { _CompletedNew = value; NotifyPropertyChanged("CompletedNew"); NotifyPropertyChanged("LineAmountNew"); } }

        [Display(Name = "Amount", ResourceType = typeof(ProjectOnAccountInvoiceLineText))]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged("Amount"); NotifyPropertyChanged("LineAmountNew"); } }

        [Display(Name = "LineAmountNew", ResourceType = typeof(ProjectOnAccountInvoiceLineText))]
        public double LineAmountNew { get { return _LineAmountNew; } }
        [Display(Name = "LineAmount", ResourceType = typeof(ProjectOnAccountInvoiceLineText))]
        public double LineAmount { get { return _LineAmount; } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "RevenueAccount", ResourceType = typeof(DCOrderText))]
        public string Account
        {
            get { return _Account; }
            set
            {
                _Account = value;
                NotifyPropertyChanged("_Account");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public string Item
        {
            get { return _Item; }
            set
            {
                // ItemName and Text are announced too, because the item name feeds both of them
                // when _Text is null.
                if (_Item != value)
                {
                    _Item = value;
                    NotifyPropertyChanged("Item");
                    NotifyPropertyChanged("ItemName"); NotifyPropertyChanged("Text");
                }
            }
        }
        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName
        {
            get
            {
                // Looked up on every read with no caching, so it always reflects the current
                // _Item.
                return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item);
            }
        }
        [Reporting]
        public InvItemClient InvItem
        {
            get
            {
                return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item);
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                // Equality is decided by ClientHelper.KeyEqual rather than ==. When it reports the
                // keys equal, nothing is stored and no event is raised.
                if (ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName
        {
            // Read through ClientHelper each time, which is why the Employee setter announces
            // EmployeeName after a change.
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); }
        }
        [Reporting]
        public EmployeeClient EmployeeRef
        {
            get
            {
                return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee);
            }
        }

        [StringLength(1000)]
        [Display(Name = "Note", ResourceType = typeof(DCOrderText))]
        public string Note
        {
            get { return _Note; }
            // HasNote is announced with Note because it is derived from the same field.
            set { _Note = value; NotifyPropertyChanged("Note"); NotifyPropertyChanged("HasNote"); }
        }

        /// <summary>
        /// Null and empty notes both count as no note.
        /// </summary>
        public bool HasNote { get { return !string.IsNullOrEmpty(_Note); } }

        #region Table events
        /// <summary>
        /// The event's backing field is marked NonSerialized, so subscribed handlers are not
        /// serialized with the row.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers, the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
