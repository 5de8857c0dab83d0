#if !SILVERLIGHT
using Torlatec.API.System;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
#endif
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torlatec.DataModel;
namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Employees")]
    public class EmployeeClient : Torlatec.DataModel.Employee, INotifyPropertyChanged
    {
        object[] refs;
#if !SILVERLIGHT
        [StringLength(20)][Display(Name = "Number", ResourceType = typeof(EmployeeText)), Key, Required]
#endif
        public string Number { get { return _Number; } set { _Number = value; NotifyPropertyChanged("Number"); } }
#if !SILVERLIGHT
        [StringLength(40)][Display(Name = "Name", ResourceType = typeof(EmployeeText))]
#endif
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
#if !SILVERLIGHT
        [StringLength(40)][Display(Name = "Address1", ResourceType = typeof(DCAccountText))]
#endif
        public string Address1 { get { return _Address1; } set { _Address1 = value; NotifyPropertyChanged("Address1"); } }
#if !SILVERLIGHT
        [StringLength(40)][Display(Name = "Address2", ResourceType = typeof(DCAccountText))]
#endif
        public string Address2 { get { return _Address2; } set { _Address2 = value; NotifyPropertyChanged("Address2"); } }
#if !SILVERLIGHT
        [StringLength(30)][Display(Name = "City", ResourceType = typeof(DCAccountText))]
#endif
        public string City { get { return _City; } set { _City = value; NotifyPropertyChanged("City"); } }
#if !SILVERLIGHT
        [StringLength(12)][Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
#endif
        public string ZipCode { get { return _ZipCode; } set { if (_ZipCode != value) { _ZipCode = value; NotifyPropertyChanged("ZipCode"); } } }
#if !SILVERLIGHT
        [StringLength(60)][Display(Name = "Email", ResourceType = typeof(EmployeeText))]
#endif
        public string Email { get { return _Email; } set { _Email = value; NotifyPropertyChanged("Email"); } }
#if !SILVERLIGHT
        [StringLength(60)][Display(Name = "PrivateEmail", ResourceType = typeof(EmployeeText))]
#endif
        public string PrivateEmail { get { return _PrivateEmail; } set { _PrivateEmail = value; NotifyPropertyChanged("PrivateEmail"); } }
#if !SILVERLIGHT
        [StringLength(40)][Display(Name = "PayId", ResourceType = typeof(EmployeeText))]
#endif
        public string PayId { get { return _PayId; } set { _PayId = value; NotifyPropertyChanged("PayId"); } }
#if !SILVERLIGHT
        [StringLength(20)][Display(Name = "Mobil", ResourceType = typeof(EmployeeText))]
#endif
        public string Mobil { get { return _Mobil; } set { _Mobil = value; NotifyPropertyChanged("Mobil"); } }
#if !SILVERLIGHT
        [StringLength(20)][Display(Name = "PrivateMobil", ResourceType = typeof(EmployeeText))]
#endif
        public string PrivateMobil { get { return _PrivateMobil; } set { _PrivateMobil = value; NotifyPropertyChanged("PrivateMobil"); } }
#if !SILVERLIGHT
        [StringLength(15)][Display(Name = "PersonalId", ResourceType = typeof(EmployeeText))]
#endif
        public string PersonalId { get { return _PersonalId; } set { _PersonalId = value; NotifyPropertyChanged("PersonalId"); } }
#if !SILVERLIGHT
        [Display(Name = "Hired", ResourceType = typeof(EmployeeText))]
#endif
        public DateTime Hired { get { return _Hired; } set { _Hired = value; NotifyPropertyChanged("Hired"); } }
#if !SILVERLIGHT
        [Display(Name = "Terminated", ResourceType = typeof(EmployeeText))]
#endif
        public DateTime Terminated { get { return _Terminated; } set { _Terminated = value; NotifyPropertyChanged("Terminated"); } }
#if !SILVERLIGHT
        [Display(Name = "UserName", ResourceType = typeof(UserDocsClientText))]
#endif
        public string UserName { get { return _UserName; } set { _UserName = value; NotifyPropertyChanged("UserName"); } }
#if !SILVERLIGHT
        [Display(Name = "UserLoginId", ResourceType = typeof(UserDocsClientText))]
#endif
        public string UserLoginId { get { return _UserLogidId; } set { _UserLogidId = value; NotifyPropertyChanged("UserLoginId"); } }

#if !SILVERLIGHT
        [AppEnum(EnumName = "ContactTitle")]
        [Display(Name = "Title", ResourceType = typeof(ContactClientText))]
#endif
        public string Title { set { if (value != null) { _Title = (ContactTitle)AppEnums.ContactTitle.IndexOf(value); NotifyPropertyChanged("Title"); } } get { return AppEnums.ContactTitle.ToString((int)_Title); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(EmployeeGroup))]
        [Display(Name = "Group", ResourceType = typeof(DCOrderText))]
#endif
        public string Group { set { _Group = value; NotifyPropertyChanged("Group"); NotifyPropertyChanged("GroupName"); } get { return _Group; } }
#if !SILVERLIGHT
        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText))]
        [NoSQL]
#endif
        public string GroupName { get { return ClientHelper.GetName(CompanyId, typeof(EmployeeGroup), _Group); } }
#if !SILVERLIGHT
        [Display(Name = "Invoice", ResourceType = typeof(ContactClientText))]
#endif
        public bool Invoice { get { return _Invoice; } set { _Invoice = value; NotifyPropertyChanged("Invoice"); } }
#if !SILVERLIGHT
        [Display(Name = "Confirmation", ResourceType = typeof(ContactClientText))]
#endif
        public bool Confirmation { get { return _Confirmation; } set { _Confirmation = value; NotifyPropertyChanged("Confirmation"); } }
#if !SILVERLIGHT
        [Display(Name = "Offer", ResourceType = typeof(ContactClientText))]
#endif
        public bool Offer { get { return _Offer; } set { _Offer = value; NotifyPropertyChanged("Offer"); } }
#if !SILVERLIGHT
        [Display(Name = "CostPrice", ResourceType = typeof(ProjectTransClientText))]
#endif
        public double CostPrice { get { return _CostPrice; } set { _CostPrice = value; NotifyPropertyChanged("CostPrice"); } }
#if !SILVERLIGHT
        [Display(Name = "SalesPrice", ResourceType = typeof(ProjectTransClientText))]
#endif
        public double SalesPrice { get { return _SalesPrice; } set { _SalesPrice = value; NotifyPropertyChanged("SalesPrice"); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(EmpPayrollCategory))]
        [Display(Name = "PayrollCategory", ResourceType = typeof(ProjectTransClientText))]
#endif
        public string PayrollCategory { get { return _PayrollCategory; } set { if (!ClientHelper.KeyEqual(_PayrollCategory, value)) { _PayrollCategory = value; NotifyPropertyChanged("PayrollCategory"); NotifyPropertyChanged("PayrollCategoryName"); } } }
#if !SILVERLIGHT
        [Display(Name = "PayrollCategoryName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
#endif
        public string PayrollCategoryName { get { return ClientHelper.GetName(CompanyId, typeof(EmpPayrollCategory), _PayrollCategory); } }

#if !SILVERLIGHT
        [Display(Name = "ShowCost", ResourceType = typeof(EmployeeText))]
#endif
        public bool ShowCost { get { return _ShowCost; } set { _ShowCost = value; NotifyPropertyChanged("ShowCost"); } }
#if !SILVERLIGHT
        [Display(Name = "ApproveOnEmail", ResourceType = typeof(EmployeeText))]
#endif
        public bool ApproveOnEmail { get { return _ApproveOnEmail; } set { _ApproveOnEmail = value; NotifyPropertyChanged("ApproveOnEmail"); } }
#if !SILVERLIGHT
        [Display(Name = "CloseDate", ResourceType = typeof(EmployeeText))]
#endif
        public DateTime TMCloseDate { get { return _TMCloseDate; } set { _TMCloseDate = value; NotifyPropertyChanged("TMCloseDate"); } }

#if !SILVERLIGHT
        [Display(Name = "ApproveDate", ResourceType = typeof(EmployeeText))]
#endif
        public DateTime TMApproveDate { get { return _TMApproveDate; } set { _TMApproveDate = value; NotifyPropertyChanged("TMApproveDate"); } }

#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Approver", ResourceType = typeof(VouchersClientText))]
#endif
        public string Approver { get { return _Approver; } set { if (_Approver != value) { _Approver = value; NotifyPropertyChanged("Approver"); NotifyPropertyChanged("ApproverName"); } } }
#if !SILVERLIGHT
        [Display(Name = "ApproverName", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
#endif
        public string ApproverName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Approver); } }

#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Approver2", ResourceType = typeof(VouchersClientText))]
#endif
        public string Approver2 { get { return _Approver2; } set { if (_Approver2 != value) { _Approver2 = value; NotifyPropertyChanged("Approver2"); NotifyPropertyChanged("Approver2Name"); } } }
#if !SILVERLIGHT
        [Display(Name = "Approver2Name", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
#endif
        public string Approver2Name { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Approver2); } }

#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
#endif
        public string Warehouse { get { return _Warehouse; } set { if (ClientHelper.KeyEqual(_Warehouse, value)) return; _Warehouse = value; NotifyPropertyChanged("Warehouse"); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
#endif
        public string Dimension1 { get { return _Dim1; } set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
#endif
        public string Dimension2 { get { return _Dim2; } set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
#endif
        public string Dimension3 { get { return _Dim3; } set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
#endif
        public string Dimension4 { get { return _Dim4; } set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
#endif
        public string Dimension5 { get { return _Dim5; } set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }
#if !SILVERLIGHT
        [StringLength(20)][Display(Name = "VechicleRegNo", ResourceType = typeof(TMJournalLineText))]
#endif

        public string VechicleRegNo { get { return _VechicleRegNo; } set { _VechicleRegNo = value; NotifyPropertyChanged("VechicleRegNo"); } }

        void setRef(object obj, int pos)
        {
            if (refs == null)
                refs = new object[9];
            refs[pos] = obj;
        }

        object getRef(int pos)
        {
            if (refs != null)
                return refs[pos];
            else
                return null;
        }

        public IEnumerable<ProjectTransClient> Transactions { get { return (IEnumerable<ProjectTransClient>)getRef(0); } set { setRef(value, 0); } }
        public IEnumerable<EmployeePriceClient> Prices { get { return (IEnumerable<EmployeePriceClient>)getRef(1); } set { setRef(value, 1); } }
        public IEnumerable<EmpPayrollCategoryEmployeeClient> Rates { get { return (IEnumerable<EmpPayrollCategoryEmployeeClient>)getRef(2); } set { setRef(value, 2); } }
        public IEnumerable<EmployeeCommissionClient> Commissions { get { return (IEnumerable<EmployeeCommissionClient>)getRef(3); } set { setRef(value, 3); } }
        public IEnumerable<TMEmpCalendarSetupClient> CalendarSetups { get { return (IEnumerable<TMEmpCalendarSetupClient>)getRef(4); } set { setRef(value, 4); } }
        public IEnumerable<TMJournalLineClient> TMJournalLines { get { return (IEnumerable<TMJournalLineClient>)getRef(5); } set { setRef(value, 5); } }
        public IEnumerable<UserDocsClient> Attachments { get { return (IEnumerable<UserDocsClient>)getRef(6); } set { setRef(value, 6); } }
        public IEnumerable<UserNotesClient> Notes { get { return (IEnumerable<UserNotesClient>)getRef(7); } set { setRef(value, 7); } }
        public IEnumerable<ProjectEmployeeClient> Projects { get { return (IEnumerable<ProjectEmployeeClient>)getRef(8); } set { setRef(value, 8); } }

        [Reporting]
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(CompanyId, typeof(EmpPayrollCategory), _PayrollCategory); } }
        [Reporting]
        public EmployeeClient ApproverRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Approver); } }
        [Reporting]
        public EmployeeClient Approver2Ref { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Approver2); } }
        [Reporting]
        public InvWarehouseClient WarehouseRef { get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(InvWarehouse), _Warehouse); } }


#if !SILVERLIGHT
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
#else
        
        public void NotifyPropertyChanged(string property)
        {
        }
#endif
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields
        {
            get { return this; }
        }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        public static Employee GetUserEmployee(CrudAPI api)
        {
            var cache = api.GetCache(typeof(Torlatec.DataModel.Employee)) ?? api.LoadCache(typeof(Torlatec.DataModel.Employee)).GetAwaiter().GetResult();
            if (cache != null)
            {
                Employee[] arr = (Employee[])cache.GetNotNullArray;
                var uid = api.session.Uid;
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i]._Uid == uid)
                        return arr[i];
                }
            }
            return null;
        }
    }
}
