/*
 * Client-side wrappers for document folders and approval-wait records add UI labels, validation,
 * change notification and report references on top of the base records. DocumentFolderClient
 * raises PropertyChanged when Name is set and builds the folder choice list.
 * DocumentApproveAwaitClient is read-only: it shows the creation time in local time and resolves
 * the approver key through ClientHelper, using the record's CompanyId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Folders")]
    public class DocumentFolderClient : DocumentFolder
    {
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(DCOrderGroupText))]
        [Key, Required]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        /// <summary>
        /// Built-in ViewBin names come first, in ViewBin order, and are followed by the key of each
        /// cached folder. A null cache, or a null array from it, gives count 0, so only the
        /// built-in names are returned.
        /// </summary>
        public static List<string> GetFolders(SQLCache FolderCache)
        {
            var folders = FolderCache?.GetNotNullArray;
            var count = folders != null ? folders.Length : 0;
            var list = new List<string>(AppEnums.ViewBin.Count + 1 + count);
            list.AddRange(AppEnums.ViewBin.Values);
            for (int i = 0; i < count; i++)
                list.Add(folders[i].KeyStr);
            return list;
        }
    }

    public class DocumentApproveAwaitClient : DocumentApproveAwait
    {
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        public int PrimaryKeyId => _RowId;
        [Display(Name = "Sent", ResourceType = typeof(VouchersClientText))]
        public DateTime Created => _Created.ToLocalTime();

        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Approver", ResourceType = typeof(DCOrderText))]
        public string Approver => _Approver;

        [Display(Name = "ApproverName", ResourceType = typeof(VouchersClientText))]
        [Torlatec.Common.NoSQL]
        public string ApproverName => ClientHelper.GetName(CompanyId, typeof(Employee), _Approver);
        [Reporting]
        public EmployeeClient ApproverRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Approver); } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
