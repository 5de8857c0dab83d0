/*
 * Models a project line on a debtor or creditor order. It covers master linking, flag bits,
 * equality, bindable properties with change notification, derived name and amount lookups, and a
 * versioned binary stream format. Setters raise PropertyChanged for the property and for every
 * dependent display property, such as names and amounts. saveFields writes a bit mask that says
 * which optional fields follow, and loadFields reads that mask back in the same field order.
 * Fields that are absent from the mask are reset on load. The debtor subclass fixes the account
 * type to 1 and names DebtorOrder as its master.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class DCOrderProjectLine
    {
        /// <summary>
        /// A line counts as attached only once an order row id has been copied in by SetMaster.
        /// </summary>
        public bool MasterIsSet()
        {
            return _OrderRowId != 0;
        }
        /// <summary>
        /// An order master also supplies its project and clears _RowId to 0, so the line is treated
        /// as new under that order. Any other master sets only the company id.
        /// </summary>
        public void SetMaster(Common.TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var order = MasterEntity as DCOrder;
            if (order != null)
            {
                _OrderRowId = order.RowId;
                _Project = order._Project;
                _RowId = 0;
            }
        }

        /// <summary>
        /// Three booleans share the _Flags byte as bits 0x01, 0x02 and 0x04. Each setter clears its
        /// own bit and then sets it again if needed. For example, _Flags 0x05 with _Approved set to
        /// true gives 0x07.
        /// </summary>
        public bool _OnHold
        {
            get { return (_Flags & 0x01) != 0;  }
            set { _Flags = (byte)((_Flags & ~0x01) | (value ? 0x01 : 0)); }
        }
        public bool _Approved
        {
            get { return (_Flags & 0x02) != 0; }
            set { _Flags = (byte)((_Flags & ~0x02) | (value ? 0x02 : 0)); }
        }
        public bool _IsInvoice
        {
            get { return (_Flags & 0x04) != 0; }
            set { _Flags = (byte)((_Flags & ~0x04) | (value ? 0x04 : 0)); }
        }

        /// <summary>
        /// ClassId switches on __DCType(). With this base value of 0 it returns 245, the same id
        /// the debtor subclass declares.
        /// </summary>
        private const byte _DCType = 0; // This class should never be created - but only derived classes
        /// <summary>
        /// Account type of order creditor, debtor or employee
        /// </summary>
        public virtual byte __DCType() { return _DCType; }
        /// <summary>
        /// Account type of order creditor, debtor or employee
        /// </summary>
        public OrderType Ordertype { get { return (OrderType)__DCType(); } }
    }

    public partial class DCOrderProjectLine
    {
        /// <summary>
        /// Saved lines compare by RowId alone. When both RowIds are 0, the line number, date,
        /// prices, project, category, item and text must all match before base.Equals decides.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var comp = obj as DCOrderProjectLine;
            if (comp != null)
            {
                if (comp._RowId != 0 || _RowId != 0)
                    return comp._RowId == _RowId;

                if (_LineNumber == comp._LineNumber && _Date == comp._Date &&
                    _CostPrice == comp._CostPrice && _SalesPrice == comp._SalesPrice &&
                    _Project == comp._Project && _PrCategory == comp._PrCategory && _Item == comp._Item && _Text == comp._Text)
                    return base.Equals(obj);
            }
            return false;
        }
        /// <summary>
        /// Hash is the row id, so all unsaved lines hash to 0 and are told apart only by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
    }

    public partial class DCOrderProjectLine
    {
        /// <summary>
        /// These three ints have no public setter except RowId. They are filled by SetMaster, the
        /// CompanyId setter and loadFields.
        /// </summary>
        int _CompanyId, _OrderRowId, _RowId;

        public DateTime _Date;
        public float _LineNumber;
        public byte _Flags;
        public double _Qty, _CostPrice, _SalesPrice, _DiscountPct;
        public string _Text, _ReferenceNumber, _TransType, _Project, _ProjectForward, _Item, _PrCategory, _Employee;
        public string _Dim1, _Dim2, _Dim3, _Dim4, _Dim5;

        public DCOrderProjectLine() { }

        /// <summary>
        /// Company id can be assigned only while it is still 0, so a later assignment is ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int OrderRowId { get { return _OrderRowId; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        /// <summary>
        /// Order row id and row id together form the two-part key. NoSQL keeps them out of SQL
        /// mapping because they only wrap the underlying fields.
        /// </summary>
        [Key]
        [NoSQL]
        public int PrimaryKey1Id { get { return this.OrderRowId; } }
        [Key]
        [NoSQL]
        public int PrimaryKey2Id { get { return this.RowId; } }

        [Display(Name = "LineNumber", ResourceType = typeof(ClientTools.DataModel.GLDailyJournalText))]
        [Key]
        public float LineNumber { get { return _LineNumber; } set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); } }

        [Display(Name = "Date", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public DateTime Date { get { return _Date; } set { _Date = value; NotifyPropertyChanged("Date"); } }

        /// <summary>
        /// Qty and DiscountPct both feed the computed amounts, so their setters also notify
        /// SalesAmount and CostAmount.
        /// </summary>
        [Display(Name = "Qty", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public double Qty { get { return _Qty; } set { _Qty = value; NotifyPropertyChanged("Qty"); NotifyPropertyChanged("SalesAmount"); NotifyPropertyChanged("CostAmount"); } }

        [Display(Name = "DiscountPct", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public double DiscountPct { get { return _DiscountPct; } set { _DiscountPct = value; NotifyPropertyChanged("DiscountPct"); NotifyPropertyChanged("SalesAmount"); NotifyPropertyChanged("CostAmount"); } }

        [Display(Name = "CostPrice", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public double CostPrice { get { return _CostPrice; }
            // Setting the same price again returns early without raising any notification. Only
            // the amount that depends on this price is re-notified.
            set { if (_CostPrice == value) return; _CostPrice = value; NotifyPropertyChanged("CostPrice"); NotifyPropertyChanged("CostAmount"); }
        }

        [Display(Name = "SalesPrice", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public double SalesPrice
        {
            get { return _SalesPrice; }
            set { if (_SalesPrice == value) return; _SalesPrice = value; NotifyPropertyChanged("SalesPrice"); NotifyPropertyChanged("SalesAmount"); }
        }

        /// <summary>
        /// Read-only amounts come from the _SalesAmount and _CostAmount calculations at the end of
        /// the class.
        /// </summary>
        [Display(Name = "SalesAmount", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public double SalesAmount { get { return _SalesAmount; } }
        [Display(Name = "CostAmount", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public double CostAmount { get { return _CostAmount; } }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Display(Name = "ItemNumber", ResourceType = typeof(ClientTools.DataModel.DCOrderText))]
        public string Item
        {
            get { return _Item; }
            // A change of item also changes ItemName. When no own text is stored, Text is notified
            // as well, because it then shows the item name.
            set
            {
                if (_Item == value)
                    return;
                _Item = value;
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("ItemName");
                if (_Text == null)
                    NotifyPropertyChanged("Text");
            }
        }

        [Display(Name = "ItemName", ResourceType = typeof(ClientTools.DataModel.InvTransText))]
        [NoSQL]
        public string ItemName { get { return ClientTools.DataModel.ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }
        [Display(Name = "Text", ResourceType = typeof(ClientTools.DataModel.GLDailyJournalText))]
        [StringLength(1000)]
        public string Text
        {
            // With no stored text but an item set, the item's name is returned, so the getter is
            // never null just because _Text is null.
            get
            {
                if (_Text == null && _Item != null)
                    return ItemName;
                return _Text;
            }
            set { _Text = value; NotifyPropertyChanged("Text"); }
        }


        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLTransType))]
        [Display(Name = "TransType", ResourceType = typeof(ClientTools.DataModel.GLDailyJournalText))]
        public string TransType { get { return _TransType; } set { _TransType = value; NotifyPropertyChanged("TransType"); } }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Display(Name = "Project", ResourceType = typeof(ClientTools.DataModel.PrStandardCategoryText))]
        public string Project
        {
            get { return _Project; }
            set
            {
                if (_Project == value)
                    return;
                _Project = value;
                NotifyPropertyChanged("Project");
                NotifyPropertyChanged("ProjectName");
            }
        }

        [Display(Name = "ProjectName", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientTools.DataModel.ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        [Required]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                // Category and employee setters compare keys with ClientHelper.KeyEqual rather
                // than ==, and return early when the keys match.
                if (ClientTools.DataModel.ClientHelper.KeyEqual(_PrCategory, value))
                    return;
                _PrCategory = value;
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
            }
        }

        [Display(Name = "CategoryName", ResourceType = typeof(ClientTools.DataModel.PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientTools.DataModel.ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                if (ClientTools.DataModel.ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }

        [Display(Name = "EmployeeName", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientTools.DataModel.ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Display(Name = "ReferenceNumber", ResourceType = typeof(ClientTools.DataModel.DCOrderText))]
        [StringLength(20)]
        public string ReferenceNumber { get { return _ReferenceNumber; } set { _ReferenceNumber = value; NotifyPropertyChanged("ReferenceNumber"); } }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Display(Name = "ProjectForward", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        public string ProjectForward
        {
            get { return _ProjectForward; }
            set { if (_ProjectForward == value) return; _ProjectForward = value; NotifyPropertyChanged("ProjectForward"); NotifyPropertyChanged("ProjectForwardName"); }
        }

        [Display(Name = "ProjectForwardName", ResourceType = typeof(ClientTools.DataModel.ProjectTransClientText))]
        [NoSQL]
        public string ProjectForwardName { get { return ClientTools.DataModel.ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Project), _ProjectForward); } }

   
        /// <summary>
        /// Number of decimals comes from the referenced item. A typed InvItem gives _Decimals
        /// directly; any other record has its Decimals property read and converted to byte. When no
        /// record is found for _Item, the result is 2.
        /// </summary>
        public int Decimals
        {
            get
            {
                var rec = ClientTools.DataModel.ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
                if (rec != null)
                {
                    var invitem = rec as Torlatec.DataModel.InvItem;
                    if (invitem != null)
                        return invitem._Decimals;
                    else
                        return Convert.ToByte(ClientTools.DataModel.ClientHelper.GetProperty(rec, "Decimals"));
                }
                return 2;
            }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { if (_Dim1 == value) return; _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { if (_Dim2 == value) return; _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { if (_Dim3 == value) return; _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { if (_Dim4 == value) return; _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { if (_Dim5 == value) return; _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }


        [Torlatec.ClientTools.DataModel.Reporting]
        public Torlatec.ClientTools.DataModel.ProjectClient ProjectRef { get { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Torlatec.ClientTools.DataModel.Reporting]
        public Torlatec.ClientTools.DataModel.PrCategoryClient PrCategoryRef { get { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.PrCategoryClient>(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }
        [Torlatec.ClientTools.DataModel.Reporting]
        public Torlatec.ClientTools.DataModel.EmployeeClient EmployeeRef { get { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Torlatec.ClientTools.DataModel.Reporting]
        public Torlatec.ClientTools.DataModel.InvItemClient InvItem { get { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.InvItemClient>(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }
        [Torlatec.ClientTools.DataModel.Reporting]
        public Torlatec.ClientTools.DataModel.ProjectClient ProjectForwardRef { get { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _ProjectForward); } }

#pragma warning disable 0067
        /// <summary>
        /// Raised by NotifyPropertyChanged, which does nothing while no handler is attached.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName ) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

        /// <summary>
        /// Returns the line itself, and is excluded from JSON by JsonIgnore.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Torlatec.ClientTools.DataModel.Reporting]
        public ClientTools.DataModel.CompanyClient CompanyRef { get { return Torlatec.ClientTools.DataModel.Global.CompanyRef(CompanyId); } }
    }

    public partial class DCOrderProjectLine
    {
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        /// <summary>
        /// Class id depends on the account type: 246 for type 2 and 245 for every other type.
        /// </summary>
        public int ClassId()
        {
            switch (__DCType())
            {
                case 2:
                    return 246;
                default:
                    return 245;
            }
        }

        /// <summary>
        /// A 64-bit mask records which optional fields are present. Null strings and values that
        /// Streaming.HasValue rejects leave their bit clear. For example, a line with only an item
        /// and text gives mask 1 | 128 = 129.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            Int64 mask = 0;

            if (_Item != null)
                mask |= 1;
            if (_Project != null)
                mask |= 32;
            if (_Employee != null)
                mask |= 64;
            if (_Text != null)
                mask |= 128;
            if (Streaming.HasValue(_DiscountPct))
                mask |= 512;
            if (Streaming.HasValue(_Qty))
                mask |= 1024;
            if (_ProjectForward != null)
                mask |= 2048;
            if (_TransType != null)
                mask |= 8192;
            if (_Dim1 != null)
                mask |= 16777216;
            if (_Dim2 != null)
                mask |= 33554432;
            if (_Dim3 != null)
                mask |= 67108864;
            if (_Dim4 != null)
                mask |= 134217728;
            if (_Dim5 != null)
                mask |= 268435456;
            if (Streaming.HasValue(_CostPrice))
                mask |= 262144;
            if (Streaming.HasValue(_SalesPrice))
                mask |= 524288;
            // This bit is above the int range, so it needs a long literal and the Int64 mask.
            if (_ReferenceNumber != null)
                mask |= 2147483648L;

            // Fixed header order is mask, row id, order row id, line number, date and flags.
            // loadFields reads the same sequence.
            w.writeNum(mask);
            w.writeNum(_RowId);
            w.writeNum(_OrderRowId);
            w.write(_LineNumber);

            Streaming.writeSmallDate(_Date, w);
            w.write(_Flags);
            
            if ((mask & 262144) != 0)
                Streaming.writeMoneyNotNull(_CostPrice, w);
            if ((mask & 524288) != 0)
                Streaming.writeMoneyNotNull(_SalesPrice, w);
            if ((mask & 128) != 0)
                w.writeNotNullStr(_Text);
            if ((mask & 2147483648L) != 0)
                w.writeNotNullStr(_ReferenceNumber);
            if ((mask & 1024) != 0)
                StreamingManager.writeDouble(_Qty, w);
            if ((mask & 512) != 0)
                Streaming.writeMoney(_DiscountPct, w);
            if ((mask & 1) != 0)
                Streaming.writeString(_Item, w);
            if ((mask & 32) != 0)
                Streaming.writeString(_Project, w);
            // Category is written with no mask bit, so it is present in every stream.
            Streaming.writeString(_PrCategory, w);
            if ((mask & 64) != 0)
                Streaming.writeString(_Employee, w);
            if ((mask & 8192) != 0)
                Streaming.writeString(_TransType, w);
            if ((mask & 16777216) != 0)
                Streaming.writeString(_Dim1, w);
            if ((mask & 33554432) != 0)
                Streaming.writeString(_Dim2, w);
            if ((mask & 67108864) != 0)
                Streaming.writeString(_Dim3, w);
            if ((mask & 134217728) != 0)
                Streaming.writeString(_Dim4, w);
            if ((mask & 268435456) != 0)
                Streaming.writeString(_Dim5, w);
            if ((mask & 2048) != 0)
                Streaming.writeString(_ProjectForward, w);
        }

        /// <summary>
        /// Rejects any stream version other than 1. Reads the header, then the optional fields in
        /// the order saveFields wrote them. Each field whose bit is clear is reset to null or 0, so
        /// a reused instance does not keep stale values.
        /// </summary>
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            Int64 mask = r.readNum();
            _RowId = (int)r.readNum();
            _OrderRowId = (int)r.readNum();
            _LineNumber = r.readSingle();

            _Date = Streaming.readSmallDate(r);
            _Flags = r.readByte();
            // Prices and quantity start at zero, because their read steps below have no else
            // branch.
            _CostPrice = _SalesPrice = _Qty = 0;
            if ((mask & 262144) != 0)
                _CostPrice = Streaming.readMoney(r);
            if ((mask & 524288) != 0)
                _SalesPrice = Streaming.readMoney(r);
            // Passes in the current value and the same length limit that the StringLength
            // attribute on the property uses (1000 for text, 20 for the reference number).
            if ((mask & 128) != 0)
                _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            else
                _Text = null;
            if ((mask & 2147483648L) != 0)
                _ReferenceNumber = Streaming.readStringClientOrg(r, _ReferenceNumber, 20);
            else
                _ReferenceNumber = null;
            if ((mask & 1024) != 0)
                _Qty = StreamingManager.readDouble(r);
            if ((mask & 512) != 0)
                _DiscountPct = Streaming.readMoney(r);
            else
                _DiscountPct = 0;

            // Key strings are read through Streaming.ReadKeyStr with the table type that matches
            // each property's ForeignKey attribute.
            if ((mask & 1) != 0)
                _Item = (string)Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = null;
            if ((mask & 32) != 0)
                _Project = (string)Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = null;
            _PrCategory = (string)Streaming.ReadKeyStr(r, typeof(PrCategory));
            if ((mask & 64) != 0)
                _Employee = (string)Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = null;
            if ((mask & 8192) != 0)
                _TransType = (string)Streaming.ReadKeyStr(r, typeof(GLTransType));
            else
                _TransType = null;
            if ((mask & 16777216) != 0)
                _Dim1 = (string)Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = null;
            if ((mask & 33554432) != 0)
                _Dim2 = (string)Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = null;
            if ((mask & 67108864) != 0)
                _Dim3 = (string)Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = null;
            if ((mask & 134217728) != 0)
                _Dim4 = (string)Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = null;
            if ((mask & 268435456) != 0)
                _Dim5 = (string)Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = null;
            if ((mask & 2048) != 0)
                _ProjectForward = (string)Streaming.ReadKeyStr(r, typeof(Project));
            else
                _ProjectForward = null;
        }
    }

    public partial class DCOrderProjectLine
    {
        /// <summary>
        /// With a quantity, the amount is round(price × qty × (100 − discount) / 100); for example
        /// 50 × 3 × 90 / 100 = 135. Without a quantity the discount applies to the price alone, and
        /// with neither the raw price is returned.
        /// </summary>
        public double _SalesAmount { get { return _Qty != 0 ? GLVat.Round(_SalesPrice * _Qty * (100 - _DiscountPct) / 100) : (_DiscountPct != 0.0 ? GLVat.Round(_SalesPrice * (100 - _DiscountPct) / 100) : _SalesPrice); } }
        /// <summary>
        /// Cost is rounded qty × cost price, or the plain cost price when the quantity is 0.
        /// </summary>
        public double _CostAmount { get { return _Qty != 0 ? GLVat.Round(_Qty * _CostPrice) : _CostPrice; } }

    }

    /// <summary>
    /// Debtor variant: account type 1, master DebtorOrder, and CLASS_ID 245, which matches the
    /// default branch of ClassId.
    /// </summary>
    public class DebtorOrderProjectLine : DCOrderProjectLine, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 245;
        public override byte __DCType() { return 1; }
        public Type BaseEntityType() { return typeof(DebtorOrderProjectLine); }
        public Type GetMaster() { return typeof(DebtorOrder); }
    }
}
