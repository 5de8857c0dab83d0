/*
 * Editable client view of user labels, keyed by label text and language, plus a comparer for
 * ordering them. LabelSort compares label text ignoring case under the current culture, then the
 * language number, then RowId. Two labels therefore tie only when all three match.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Controls;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel;
using Torlatec.Common.User;

namespace Torlatec.ClientTools.DataModel
{
    public class LabelSort : System.Collections.IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (UserLabel)_x; var y = (UserLabel)_y;
            var c = String.Compare(x._Label, y._Label, StringComparison.CurrentCultureIgnoreCase);
            if (c == 0)
            {
                // Subtraction gives the order of two enum numbers. For example, "abc" and "ABC"
                // compare equal, and languages 1 and 2 then give -1, so x sorts first.
                c = (int)x._Language - (int)y._Language;
                if (c == 0)
                    return x.RowId - y.RowId;
            }
            return c;
        }
    }

    public class UserLabelText
    {
        public static string Label { get { return Localization.lookup("Label"); } }
        public static string Text { get { return Localization.lookup("Text"); } }
    }

    

    [ClientTable(LabelKey = "Labels")]
    public class UserLabelClient : UserLabel, INotifyPropertyChanged
    {
        [Display(Name = "Label", ResourceType = typeof(UserLabelText)), StringLength(30), Key]
        public new string Label{ get { return _Label; } set { _Label = value; NotifyPropertyChanged("Label"); } }
        [Display(Name = "Text", ResourceType = typeof(UserLabelText)), StringLength(500),Required]
        public new string Text { get { return _Text; } set { _Text = value; NotifyPropertyChanged("Text"); } }
        [AppEnum(EnumName="Language", MinSelectedIndex = 1)]
        [Display(Name = "Language", ResourceType = typeof(UserClientText)), Key]
        public string Language { get { return AppEnums.Language.ToString((int)_Language); } set { if (value != null) { _Language = (Language)AppEnums.Language.IndexOf(value); NotifyPropertyChanged("Language"); } } } 

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
