/*
 * Wraps one record of a table definition shared with another company, for binding. SharedToCompany
 * and RowId read and write their inherited fields and raise PropertyChanged, while CompanyName is
 * display only.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class TableHeaderShareClient : TableHeaderShare, INotifyPropertyChanged
    {
        [Display(Name = nameof(TableHeaderClientText.SharedToCompany), ResourceType = typeof(TableHeaderClientText))]
        public Int32 SharedToCompany
        {
            // The target company is held in the inherited _CompanyId, shown under the "CompanyId"
            // label.
            get { return _CompanyId; }
            set
            {
                _CompanyId = value;
                NotifyPropertyChanged("SharedToCompany");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.CompanyName), ResourceType = typeof(TableHeaderClientText))]
        public string CompanyName
        {
            // There is no setter, so the name can only come from the record as loaded.
            get { return _CompanyName; }
        }

        [Display(Name = nameof(TableHeaderClientText.RowId), ResourceType = typeof(TableHeaderClientText))]
        public Int32 RowId
        {
            get { return _RowId; }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("RowId");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
