/*
 * Wraps one duty group line from the base data row as an object that a binding can follow. Each
 * setter writes the underlying underscore field and then calls NotifyPropertyChanged, which raises
 * PropertyChanged for the edit. AccountName, OffsetAccountName and ItemName are not stored; each
 * read looks them up through ClientHelper.GetName from CompanyId and the current key. Because of
 * that, the setters for Account, OffsetAccount and Item also raise the change for the matching
 * name. DutyCalculation and DutyShow show their stored enums as text from the matching AppEnums
 * list, and turn text back into a list position when set.
 */
using System;
using Torlatec.ClientTools.Controls;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// RowNumber and DutyGroup are both marked Key, so together they identify a line. DutyGroup and
    /// Amount are marked Required.
    /// </summary>
    [ClientTable(LabelKey = "Lines")]
    public class InvDutyGroupLineClient : InvDutyGroupLine, INotifyPropertyChanged
    {
        [Display(Name = "RowNumber", ResourceType = typeof(InvPriceListClientText))]
        [Key]
        public int RowNumber
        {
            // RowNumber has no field of its own. It reads and writes the base field _RowId
            // directly.
            get { return _RowId; }
            set { _RowId = value; NotifyPropertyChanged("RowNumber"); }
        }

        [Display(Name = "DutyGroup", ResourceType = typeof(InvDutyClientText))]
        [Key]
        [Required]
        public string DutyGroup
        {
            get { return _DutyGroup; }
            set { _DutyGroup = value; NotifyPropertyChanged("DutyGroup"); }
        }

        /// <summary>
        /// The value is stored as _Amount, but its caption is the Factor key from InvGroupText.
        /// </summary>
        [Price]
        [Display(Name = "Factor", ResourceType = typeof(InvGroupText))]
        [Required]
        public double Amount
        {
            get { return _Amount; }
            set { _Amount = value; NotifyPropertyChanged("Amount"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "DutyAccount", ResourceType = typeof(InvDutyClientText))]
        public string Account
        {
            get { return _Account; }
            // Also raises AccountName, because that name is computed from _Account on each read
            // and would otherwise still show the old account's name.
            set { _Account = value; NotifyPropertyChanged("Account"); NotifyPropertyChanged("AccountName"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "OffsetAccount", ResourceType = typeof(GLSplitAccountText))]
        public string OffsetAccount
        {
            get { return _OffsetAccount; }
            // OffsetAccountName depends on _OffsetAccount in the same way, so it is raised here
            // too.
            set { _OffsetAccount = value; NotifyPropertyChanged("OffsetAccount"); NotifyPropertyChanged("OffsetAccountName"); }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string AccountName
        {
            // NoSQL marks a computed value. The name is fetched for the current _Account every
            // time it is read, so it always follows the key.
            get { return ClientHelper.GetName(CompanyId, typeof(GLAccount), _Account); }
        }

        [Display(Name = "OffsetAccountName", ResourceType = typeof(GLDailyJournalLineText))]
        [NoSQL]
        public string OffsetAccountName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(GLAccount), _OffsetAccount); }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "Item", ResourceType = typeof(InvPriceListClientText))]
        public string Item
        {
            get { return _Item; }
            // Raises ItemName as well, since ItemName is derived from _Item.
            set { _Item = value; NotifyPropertyChanged("Item"); NotifyPropertyChanged("ItemName"); }
        }

        [Display(Name = "Name", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string ItemName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item); }
        }

        [Display(Name = "Sales", ResourceType = typeof(InvDutyClientText))]
        public bool Sales
        {
            get { return _Sales; }
            set { _Sales = value; NotifyPropertyChanged("Sales"); }
        }

        [Display(Name = "Purchase", ResourceType = typeof(InvDutyClientText))]
        public bool Purchase
        {
            get { return _Purchase; }
            set { _Purchase = value; NotifyPropertyChanged("Purchase"); }
        }

        [AppEnum(EnumName = "DutyCalculation")]
        [Display(Name = "DutyCalculation", ResourceType = typeof(InvDutyClientText))]
        public string DutyCalculation
        {
            // The stored enum is cast to int and used as an index into the DutyCalculation list.
            // The enum's numeric values and the list order must therefore stay aligned.
            get { return AppEnums.DutyCalculation.ToString((int)_DutyCalculation); }
            set
            {
                // Assigning null is ignored and leaves the current value unchanged.
                if (value != null)
                {
                    // The text is turned back into the enum by its position in the list. For
                    // example, the third entry gives enum value 2.
                    var num = (DutyCalculateType)AppEnums.DutyCalculation.IndexOf(value);
                    // Only a real change is stored and notified, so setting the same text again
                    // raises no event.
                    if (num != _DutyCalculation)
                    {
                        _DutyCalculation = num;
                        NotifyPropertyChanged("DutyCalculation");
                    }
                }
            }
        }

        [AppEnum(EnumName = "DutyShowOnInvoice")]
        [Display(Name = "DutyShowOnInvoice", ResourceType = typeof(InvDutyClientText))]
        public string DutyShow
        {
            // Uses the same index mapping as DutyCalculation, but with the DutyShowOnInvoice list.
            get { return AppEnums.DutyShowOnInvoice.ToString((int)_DutyShow); }
            set
            {
                // As with DutyCalculation, null is ignored and an unchanged value raises no event.
                if (value != null)
                {
                    var num = (DutyShowOnInvoice)AppEnums.DutyShowOnInvoice.IndexOf(value);
                    if (num != _DutyShow)
                    {
                        _DutyShow = num;
                        NotifyPropertyChanged("DutyShow");
                    }
                }
            }
        }

        [Display(Name = "ValidFrom", ResourceType = typeof(InvDutyClientText))]
        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set { _ValidFrom = value; NotifyPropertyChanged("ValidFrom"); }
        }

        [Display(Name = "ValidTo", ResourceType = typeof(InvDutyClientText))]
        public DateTime ValidTo
        {
            get { return _ValidTo; }
            set { _ValidTo = value; NotifyPropertyChanged("ValidTo"); }
        }

        [Display(Name = "DeliveryDate", ResourceType = typeof(InvDutyClientText))]
        public bool DeliveryDate
        {
            get { return _DeliveryDate; }
            set { _DeliveryDate = value; NotifyPropertyChanged("DeliveryDate"); }
        }

        /// <summary>
        /// Resolved from _DutyGroup on each access for reporting. No reference is kept on the
        /// object.
        /// </summary>
        [Reporting]
        public InvDutyGroupClient DutyGroupRef
        {
            get { return ClientHelper.GetRefClient<InvDutyGroupClient>(CompanyId, typeof(InvDutyGroup), _DutyGroup); }
        }

        [Reporting]
        public InvItemClient InvItem
        {
            // Resolved from _Item on each read, so it always matches the current item key.
            get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter in this class calls this method. The null-conditional invoke makes it do
        /// nothing when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself. JsonIgnore stops the serializer from following this self
        /// reference.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// The company is looked up from CompanyId through Global on each read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
