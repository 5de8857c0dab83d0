/*
 * Holds five persisted subscription records: the subscription itself, its charges, its invoices,
 * the invoice lines and a per-partner price list. Most of them pack several booleans into one
 * flags byte, and the subscription and invoice also pack module bits into an int. Each class turns
 * a client API version into a save-format number through Version, and saveFields and loadFields
 * then write and read fields in one fixed order, with fields from later formats added at the end
 * behind version checks. Invoice lines are delta-encoded: each line is compared with the line
 * written or read just before it, which is kept in clientParm on the writer or reader. CompanyId
 * can only be set while it is still zero.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using System;

namespace Torlatec.DataModel
{
	/// <summary>
	/// Subscription record identified by _Sid: RowId and the hash code both return it, and
	/// SetMaster can fill owner, partner, sid or company depending on which master entity is passed
	/// in.
	/// </summary>
	public class Subscription : TorlatecChildEntity, IdKey, IRowId
	{
		/// <summary>
		/// Bit 0x1 backs HasNotes and bit 0x2 backs HasDocs; it is saved and loaded only from
		/// format 8 on.
		/// </summary>
		private byte AttachmentFlags;

		public const int CLASSID = 308;

		/// <summary>
		/// Never written by saveFields; loadFields takes it from the reader, and the CompanyId
		/// setter only changes it while it is still zero.
		/// </summary>
		int _CompanyId;
		protected internal int _Sid;
		protected internal int _Pid;
		public int _OwnerUid;
		public int _CreatedBy;
		public int _UnivisorOwner;
		public int _InvoiceCompany;
		public string _Name;
		public string _Address1;
		public string _Address2;
		public string _City;
		public string _State;
		public string _LegalIdent;
		public CountryCode _Country;
		public Currencies _Currency;
		public string _ZipCode;
		public string _Phone;
		/// <summary>
		/// Bits 0x1 to 0x40 back the seven bool properties in the region below; it is written and
		/// read as one raw byte.
		/// </summary>
		byte _Flags;
		public double _DiscountPct;
		public string _ContactPerson;
		public string _ContactEmail;
		public string _InvoiceEmail;
		public string _Account, _Comment;
		public string _UserName;
		public DateTime _Created;
		public DateTime _Start;
		public DateTime _Ended;
		public DateTime _LastInvoice;
		public DateTime _UpdatedAt;
		public byte _Package;
		/// <summary>
		/// Bits 0x1 to 0x20 back the _Module* bool properties.
		/// </summary>
		public int _Modules;
		public int _Users;
		public int _Companies;
		public int _TransCount;
		public int _UpdatedBy;

		public Guid _ADClientId, _ADTenantId;

		public int RowId { get { return _Sid; } }
		public string KeyStr { get { return _Name; } set { _Name = value; } }

		public string KeyName
		{
			get { return _UserName; }
		}

		public string PropertyOfKeyStr
		{
			get
			{
				return "Name";
			}
		}

		/// <summary>
		/// Clears the bit, then ORs it back in only when value is true; e.g. AttachmentFlags 0x2
		/// with HasNotes = true gives (0x2 &amp; ~0x1) | 0x1 = 0x3.
		/// </summary>
		public bool HasNotes { get { return (AttachmentFlags & 0x1) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x1) | (value ? 0x1 : 0x0)); } }
		public bool HasDocs { get { return (AttachmentFlags & 0x2) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x2) | (value ? 0x2 : 0x0)); } }
		public Object Attachment { get; set; }

    /// <summary>
    /// Always reports a master, and GetMaster names User as the master type.
    /// </summary>
    public bool MasterIsSet() { return true; }
		public Type GetMaster()
		{
			return typeof(User);
		}
		/// <summary>
		/// Checks the master's type in a fixed order and stops at the first match: a User sets the
		/// owner and takes the country from its nationality, a Partner sets _Pid and its country, a
		/// SubscriptionInvoice copies its _Sid, and a Company sets _CompanyId. A master of any
		/// other type changes nothing.
		/// </summary>
		public void SetMaster(TorlatecBaseEntity MasterEntity)
		{
			User u = MasterEntity as User;
			if (u != null)
			{
				_OwnerUid = u.Uid;
				_Country = u._Nationality;
				return;
			}
			Partner p = MasterEntity as Partner;
			if (p != null)
			{
				_Pid = p.Pid;
				_Country = p._CountryId;
				return;
			}
			SubscriptionInvoice s = MasterEntity as SubscriptionInvoice;
			if (s != null)
			{
				_Sid = s._Sid;
				return;
			}
			Company c = MasterEntity as Company;
			if (c != null)
			{
				_CompanyId = c.RowId;
				return;
			}
		}

		/// <summary>
		/// Two subscriptions are equal by _Sid only when both ids are nonzero; otherwise the ==
		/// operator decides, so two unsaved records are not matched by content.
		/// </summary>
		public override bool Equals(object obj)
		{
			Subscription other = obj as Subscription;
			if (other != null && other._Sid != 0 && this._Sid != 0)
				return this._Sid == other._Sid;
			return this == other;
		}
		/// <summary>
		/// Unsaved records with _Sid 0 all share hash code 0.
		/// </summary>
		public override int GetHashCode()
		{
			return _Sid;
		}
		#region Property on bool
		public bool _Blocked
		{
			set { _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0x0)); }
			get { return (_Flags & 0x1) != 0; }
		}
		public bool _NoFee
		{
			set { _Flags = (byte)((_Flags & ~0x2) | (value ? 0x2 : 0x0)); }
			get { return (_Flags & 0x2) != 0; }
		}
		public bool _IsUnivisor
		{
			set { _Flags = (byte)((_Flags & ~0x4) | (value ? 0x4 : 0x0)); }
			get { return (_Flags & 0x4) != 0; }
		}
		public bool _Cancel
		{
			set { _Flags = (byte)((_Flags & ~0x8) | (value ? 0x8 : 0x0)); }
			get { return (_Flags & 0x8) != 0; }
		}
		public bool _Yearly
		{
			set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0x10 : 0x0)); }
			get { return (_Flags & 0x10) != 0; }
		}
		public bool _FreeTime
		{
			set { _Flags = (byte)((_Flags & ~0x20) | (value ? 0x20 : 0x0)); }
			get { return (_Flags & 0x20) != 0; }
		}
		public bool _FixedPrice
		{
			set { _Flags = (byte)((_Flags & ~0x40) | (value ? 0x40 : 0x0)); }
			get { return (_Flags & 0x40) != 0; }
		}
		public bool _ModuleLogistic
		{
			// Reads the current bits through Util.Value, clears or sets bit 0x1, and stores the
			// result after casting it to short.
			set { _Modules = (short)((Util.Value(_Modules) & ~0x00000001) | (value ? 0x00000001 : 0x0)); }
			get { return ((Util.Value(_Modules)) & 0x00000001) != 0; }
		}
		public bool _ModuleProject
		{
			set { _Modules = (short)((Util.Value(_Modules) & ~0x00000002) | (value ? 0x00000002 : 0x0)); }
			get { return ((Util.Value(_Modules)) & 0x00000002) != 0; }
		}
		public bool _ModuleCrm
		{
			set { _Modules = (short)((Util.Value(_Modules) & ~0x00000004) | (value ? 0x00000004 : 0x0)); }
			get { return ((Util.Value(_Modules)) & 0x00000004) != 0; }
		}
		public bool _ModuleOrder
		{
			set { _Modules = (short)((Util.Value(_Modules) & ~0x00000008) | (value ? 0x00000008 : 0x0)); }
			get { return ((Util.Value(_Modules)) & 0x00000008) != 0; }
		}
		public bool _ModuleUnused
		{
			set { _Modules = (short)((Util.Value(_Modules) & ~0x00000010) | (value ? 0x00000010 : 0x0)); }
			get { return ((Util.Value(_Modules)) & 0x00000010) != 0; }
		}
		public bool _ModuleProduction
		{
			set { _Modules = (short)((Util.Value(_Modules) & ~0x00000020) | (value ? 0x00000020 : 0x0)); }
			get { return ((Util.Value(_Modules)) & 0x00000020) != 0; }
		}
		#endregion

		public Type BaseEntityType()
		{
			return typeof(Subscription);
		}

		/// <summary>
		/// Maps client API versions to save formats: below 53 gives 5, 53 to 75 gives 6, 76 and 77
		/// give 7, 78 to 86 give 8, and 87 or more gives 9. E.g. client 80 gets format 8, so
		/// attachment flags are written but the AD ids are not.
		/// </summary>
		public int Version(int ClientAPIVersion)
		{
			if (ClientAPIVersion < 87)
			{
				if (ClientAPIVersion < 78)
				{
					if (ClientAPIVersion < 76)
					{
						if (ClientAPIVersion < 53)
							return 5;
						else
							return 6;
					}
					else
						return 7;
				}
				else
					return 8;
			}
			else
				return 9;
		}

		public int ClassId()
		{
			return CLASSID;
		}

		/// <summary>
		/// The write order here must match the read order in loadFields field for field; a new
		/// field has to go at the end behind a new SaveVersion check.
		/// </summary>
		public void saveFields(CustomWriter w, int SaveVersion)
		{
			StreamingManager.writeNum(_Sid, w);
			Streaming.writeNum(_OwnerUid, w);
			Streaming.writeNum(_Pid, w);
			Streaming.writeString(_Name, w);
			Streaming.writeString(_Address1, w);
			Streaming.writeString(_Address2, w);
			Streaming.writeString(_City, w);
			Streaming.writeString(_ZipCode, w);
			Streaming.writeString(_State, w);
			w.write(_Flags);
			Streaming.writeString(_Phone, w);
			Streaming.writeString(_ContactPerson, w);
			Streaming.writeString(_ContactEmail, w);
			Streaming.writeString(_LegalIdent, w);
			// Currency and country are written as single bytes, so their enum values must fit into
			// 0 to 255.
			w.write((byte)_Currency);
			w.write((byte)_Country);
			Streaming.writeMoney(_DiscountPct, w);
			w.write(_Package);
			Streaming.writeNum(_Modules, w);
			Streaming.writeNum(_Users, w);
			Streaming.writeNum(_Companies, w);
			Streaming.writeString(_Account, w);
			Streaming.writeString(_Comment, w);
			Streaming.writeString(_UserName, w);
			Streaming.writeSmallDate(_Created, w);
			Streaming.writeSmallDate(_Start, w);
			Streaming.writeSmallDate(_Ended, w);
			Streaming.writeString(_InvoiceEmail, w);
			Streaming.writeNum(_UnivisorOwner, w);
			Streaming.writeNum(_InvoiceCompany, w);
			// Each block runs only when the target format is high enough, so older clients receive
			// a shorter record that they can still read.
			if (SaveVersion >= 6)
				Streaming.writeNum(_CreatedBy, w);
			if (SaveVersion >= 7)
			{
				StreamingManager.writeNum(_TransCount, w);
				Streaming.writeSmallDate(_LastInvoice, w);
				StreamingManager.writeNum(_UpdatedBy, w);
				StreamingManager.writeSmallDateTime(_UpdatedAt, w);
			}
			if (SaveVersion >= 8)
				w.write(AttachmentFlags);
			if (SaveVersion >= 9)
			{
				// A marker byte comes first: 1 followed by both Guids when either of them passes
				// Streaming.HasValue, otherwise 0 alone; loadFields reads this marker as a
				// boolean.
				if (Streaming.HasValue(_ADClientId) || Streaming.HasValue(_ADTenantId))
				{
					w.writeByte(1);
					StreamingManager.write(_ADClientId, w);
					StreamingManager.write(_ADTenantId, w);
				}
				else
					w.writeByte(0);
			}
		}
		/// <summary>
		/// Accepts formats 5 to 9 and hands any other number to VersionException.Exit.
		/// </summary>
		public void loadFields(CustomReader r, int SavedWithVersion)
		{
			if (SavedWithVersion < 5 || SavedWithVersion > 9)
				VersionException.Exit(this, SavedWithVersion);
			_Sid = (int)r.readNum();
			// Looks up a cached record for this company and sid and falls back to this instance;
			// its string fields are passed to each readString call together with that field's
			// length.
			var oldrec = (Subscription)(Company.GetRecordFromCache(_CompanyId, typeof(Subscription), _Sid)) ?? this;
			_OwnerUid = Streaming.readNum32Null(r);
			_Pid = Streaming.readNum32Null(r);
			_Name = Streaming.readString(r, oldrec._Name, 30);
			_Address1 = Streaming.readString(r, oldrec._Address1, 40);
			_Address2 = Streaming.readString(r, oldrec._Address2, 40);
			_City = Streaming.readString(r, oldrec._City, 30);
			_ZipCode = Streaming.readString(r, oldrec._ZipCode, 12);
			_State = Streaming.readString(r, oldrec._State, 30);
			_Flags = r.readByte();
			_Phone = Streaming.readString(r, oldrec._Phone, 12);
			_ContactPerson = Streaming.readString(r, oldrec._ContactPerson, 30);
			_ContactEmail = Streaming.readString(r, oldrec._ContactEmail, 100);
			_LegalIdent = Streaming.readString(r, oldrec._LegalIdent, 12);
			_CompanyId = r.CompanyId;
			_Currency = (Currencies)r.readByte();
			_Country = (CountryCode)r.readByte();
			_DiscountPct = Streaming.readMoney(r);
			_Package = r.readByte();
			_Modules = Streaming.readNum16Null(r);
			_Users = Streaming.readNum16Null(r);
			_Companies = Streaming.readNum16Null(r);
			_Account = Streaming.readString(r, oldrec._Account, 20);
			_Comment = Streaming.readString(r, oldrec._Comment, 50);
			_UserName = Streaming.readString(r, oldrec._UserName, 100);
			_Created = Streaming.readSmallDate(r);
			_Start = Streaming.readSmallDate(r);
			_Ended = Streaming.readSmallDateNull(r);
			_InvoiceEmail = Streaming.readString(r, oldrec._InvoiceEmail, 100);
			_UnivisorOwner = Streaming.readNum32Null(r);
			_InvoiceCompany = Streaming.readNum32Null(r);
			// Reads the fields of later formats only when the stored format contains them; for
			// older data they keep whatever values they had before the load.
			if (SavedWithVersion >= 6)
				_CreatedBy = Streaming.readNum32Null(r);
			if (SavedWithVersion >= 7)
			{
				_TransCount = (int)r.readNum();
				_LastInvoice = Streaming.readSmallDate(r);
				_UpdatedBy = (int)r.readNum();
				_UpdatedAt = StreamingManager.readSmallDateTime(r);
			}
			if (SavedWithVersion >= 8)
				AttachmentFlags = r.readByte();
			// The boolean is the marker byte written by saveFields; both Guids follow only when it
			// is set.
			if (SavedWithVersion >= 9 && r.readBoolean())
			{
				_ADClientId = r.GetGuid();
				_ADTenantId = r.GetGuid();
			}
		}

		public Subscription() { }

		/// <summary>
		/// Set-once: any assignment after a nonzero value is ignored silently.
		/// </summary>
		public int CompanyId 
		{
			get
			{
				return this._CompanyId;
			}
			set
			{
				if (this._CompanyId == 0)
					this._CompanyId = value;
			}
		}
		public int Sid
		{
			get
			{
				return _Sid;
			}
		}
		public int Pid
		{
			get
			{
				return _Pid;
			}
		}

		public DateTime UpdatedAt
		{
			get
			{
				return this._UpdatedAt;
			}
			set
			{
				this._UpdatedAt = value;
			}
		}
	}

	/// <summary>
	/// Charge line under a subscription, identified by the pair _Sid and _Line.
	/// </summary>
	public class SubscriptionCharge : TorlatecChildEntity
	{
		int _CompanyId;
		int _Sid;
		byte _Flags;

		public byte _Line;

		public double _Amount;
		public string _Text;

		public SubscriptionProduct _Product;

    /// <summary>
    /// Counts as attached only once a nonzero sid has been taken from a Subscription master.
    /// </summary>
    public bool MasterIsSet() { return _Sid != 0; }
		public Type GetMaster()
		{
			return typeof(Subscription);
		}
		/// <summary>
		/// Copies CompanyId from any master, so MasterEntity must not be null; _Sid is taken only
		/// when the master is a Subscription.
		/// </summary>
		public void SetMaster(TorlatecBaseEntity MasterEntity)
		{
			this._CompanyId = MasterEntity.CompanyId;
			var sub = MasterEntity as Subscription;
			if (sub != null)
				_Sid = sub.Sid;
		}

		#region Properties on bool
		/// <summary>
		/// Uses the two low bits, and the setter ORs in the raw enum value, so only values 0 to 3
		/// fit; a value of 4 would set the _Disabled bit.
		/// </summary>
		public ChargeTypeNames _ChargeType
		{
			set { _Flags = (byte)((_Flags & ~0x3) | (int)value); }
			get { return (ChargeTypeNames)(_Flags & 0x3); }
		}
		public bool _Disabled
		{
			set { _Flags = (byte)((_Flags & ~0x4) | (value ? 0x4 : 0x0)); }
			get { return (_Flags & 0x4) != 0; }
		}
		public bool _DeleteOnInvoice
		{
			set { _Flags = (byte)((_Flags & ~0x8) | (value ? 0x8 : 0x0)); }
			get { return (_Flags & 0x8) != 0; }
		}
		#endregion

		/// <summary>
		/// Equal when both sids are nonzero and match and the line numbers also match; otherwise
		/// the == operator decides.
		/// </summary>
		public override bool Equals(object obj)
		{
			SubscriptionCharge other = obj as SubscriptionCharge;
			if (other != null && other._Sid != 0 && this._Sid != 0)
				return this._Sid == other._Sid && this._Line == other._Line;
			return this == other;
		}
		public override int GetHashCode()
		{
			return _Sid * (_Line + 1);
		}

		public Type BaseEntityType()
		{
			return typeof(SubscriptionCharge);
		}

		/// <summary>
		/// Clients from API 72 on get format 2, which inserts the product byte between the amount
		/// and the text.
		/// </summary>
		public int Version(int ClientAPIVersion)
		{
			return ClientAPIVersion < 72 ? 1 : 2;
		}

		public int ClassId()
		{
			return 319;
		}
		public void saveFields(CustomWriter w, int SaveVersion)
		{
			StreamingManager.writeNum(_Sid, w);
			w.write(_Line);
			Streaming.writeMoney(_Amount, w);
			if (SaveVersion >= 2)
				w.write((byte)_Product);
			Streaming.writeString(_Text, w);
			w.write(_Flags);
		}
		/// <summary>
		/// Reads in the same order as saveFields, with the product byte read only for format 2.
		/// </summary>
		public void loadFields(CustomReader r, int SavedWithVersion)
		{
			if (SavedWithVersion < 1 || SavedWithVersion > 2)
				VersionException.Exit(this, SavedWithVersion);
			_Sid = (int)r.readNum();
			_Line = r.readByte();
			_CompanyId = r.CompanyId;
			_Amount = StreamingManager.readMoney(r);
			if (SavedWithVersion >= 2)
				_Product = (SubscriptionProduct)r.readByte();
			_Text = r.readString(100);
			_Flags = r.readByte();
		}
		public SubscriptionCharge() { }

		public int CompanyId
		{
			get
			{
				return this._CompanyId;
			}
			set
			{
				if (this._CompanyId == 0)
					this._CompanyId = value;
			}
		}
		public int Sid
		{
			get
			{
				return _Sid;
			}
		}
	}

	/// <summary>
	/// Invoice for a subscription; the net amount, the discount and the VAT are computed from
	/// _LineAmount, _DiscountPct and _VatPct.
	/// </summary>
	public class SubscriptionInvoice : TorlatecBaseEntity
	{
		public bool _DirectDebitActive;
		int _CompanyId;
		public int _Sid;
		public int _Pid;
		public int _InvoiceCompanyId;
		public DateTime _Date;
		public DateTime _Send;
		/// <summary>
		/// Bit 0x1 backs _NoVAT and bit 0x2 backs _RoundTo100, which is passed to each GLVat.Round
		/// call below.
		/// </summary>
		public byte _Flags;
		public byte _Package;
		public int _Invoice;
		public int _Users;
		public int _Companies;
		/// <summary>
		/// Bits 0x1 to 0x20 back the _Module* properties, with the same layout as in Subscription.
		/// </summary>
		public int _Modules;
		public int _TransCount;

		public double _LineAmount;
		public double _DiscountPct;
		public double _VatPct;
		public double _AdminCharge;
		public double _DistributorCharge;
		public double _ResellerCharge;

		public Type BaseEntityType()
		{
			return typeof(SubscriptionInvoice);
		}
		#region Properties on bool
		public bool _NoVAT
		{
			set { _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0x0)); }
			get { return (_Flags & 0x1) != 0; }
		}
		public bool _RoundTo100
		{
			set { _Flags = (byte)((_Flags & ~0x2) | (value ? 0x2 : 0x0)); }
			get { return (_Flags & 0x2) != 0; }
		}
		public bool _ModuleLogistic
		{
			set { _Modules = (short)((_Modules & ~0x00000001) | (value ? 0x00000001 : 0x0)); }
			get { return (_Modules & 0x00000001) != 0; }
		}
		public bool _ModuleProject
		{
			set { _Modules = (short)((_Modules & ~0x00000002) | (value ? 0x00000002 : 0x0)); }
			get { return (_Modules & 0x00000002) != 0; }
		}
		public bool _ModuleCrm
		{
			set { _Modules = (short)((_Modules & ~0x00000004) | (value ? 0x00000004 : 0x0)); }
			get { return (_Modules & 0x00000004) != 0; }
		}
		public bool _ModuleOrder
		{
			set { _Modules = (short)((_Modules & ~0x00000008) | (value ? 0x00000008 : 0x0)); }
			get { return (_Modules & 0x00000008) != 0; }
		}
		public bool _ModuleUnused
		{
			set { _Modules = (short)((_Modules & ~0x00000010) | (value ? 0x00000010 : 0x0)); }
			get { return (_Modules & 0x00000010) != 0; }
		}
		public bool _ModuleProduction
		{
			set { _Modules = (short)((_Modules & ~0x00000020) | (value ? 0x00000020 : 0x0)); }
			get { return (_Modules & 0x00000020) != 0; }
		}
		#endregion
		/// <summary>
		/// Below 50 gives format 1, 50 to 66 gives 2, 67 to 76 gives 3, and 77 or more gives 4.
		/// </summary>
		public int Version(int ClientAPIVersion)
		{
			if (ClientAPIVersion < 77)
			{
				if (ClientAPIVersion < 67)
				{
					if (ClientAPIVersion < 50)
						return 1;
					else
						return 2;
				}
				else
					return 3;
			}
			else
				return 4;
		}

		public int ClassId()
		{
			return 310;
		}
		/// <summary>
		/// Format 2 adds the VAT percent, 3 adds the transaction count, and 4 adds the distributor
		/// and reseller charges, always after the base fields.
		/// </summary>
		public void saveFields(CustomWriter w, int SaveVersion)
		{
			StreamingManager.writeNum(_Sid, w);
			Streaming.writeSmallDate(_Date, w);
			Streaming.writeNum(_Modules, w);
			Streaming.writeNum(_Companies, w);
			Streaming.writeNum(_Users, w);
			Streaming.writeNum(_Invoice, w);
			w.write(_Package);
			w.write(_Flags);
			Streaming.writeMoney(_LineAmount, w);
			Streaming.writeMoney(_DiscountPct, w);
			Streaming.writeMoney(_AdminCharge, w);
			Streaming.writeSmallDate(_Send, w);
			Streaming.writeNum(_InvoiceCompanyId, w);
			Streaming.writeNum(_Pid, w);
			if (SaveVersion >= 2)
				Streaming.writeMoney(_VatPct, w);
			if (SaveVersion >= 3)
				StreamingManager.writeNum(_TransCount, w);
			if (SaveVersion >= 4)
			{
				Streaming.writeMoney(_DistributorCharge, w);
				Streaming.writeMoney(_ResellerCharge, w);
			}
		}
		public void loadFields(CustomReader r, int SavedWithVersion)
		{
			if (SavedWithVersion < 1 || SavedWithVersion > 4)
				VersionException.Exit(this, SavedWithVersion);
			_CompanyId = r.CompanyId;
			_Sid = (int)r.readNum();
			_Date = Streaming.readSmallDate(r);
			// Module, company and user counts are read as general numbers and narrowed to short.
			_Modules = (short)r.readNum();
			_Companies = (short)r.readNum();
			_Users = (short)r.readNum();
			_Invoice = (int)r.readNum();
			_Package = r.readByte();
			_Flags = r.readByte();
			_LineAmount = Streaming.readMoney32Null(r);
			_DiscountPct = Streaming.readMoney16Null(r);
			_AdminCharge = Streaming.readMoney32Null(r);
			_Send = Streaming.readSmallDateNull(r);
			_InvoiceCompanyId = Streaming.readNum32Null(r);
			_Pid = Streaming.readNum32Null(r);
			if (SavedWithVersion >= 2)
				_VatPct = Streaming.readMoney16Null(r);
			if (SavedWithVersion >= 3)
				_TransCount = (int)r.readNum();
			if (SavedWithVersion >= 4)
			{
				_DistributorCharge = Streaming.readMoney32Null(r);
				_ResellerCharge = Streaming.readMoney32Null(r);
			}
		}
		/// <summary>
		/// Net amount after discount; e.g. line amount 200 with 10% discount gives 200 * 90 / 100 =
		/// 180 before rounding. With a zero discount the line amount is returned unrounded.
		/// </summary>
		public double _Amount
		{
			get
			{
				if (this._DiscountPct == 0)
					return this._LineAmount;
				else
					return GLVat.Round((this._LineAmount * (100.00 - this._DiscountPct) / 100.00), _RoundTo100);
			}
		}
		/// <summary>
		/// Negative by construction, so that _LineAmount + _Discount matches _Amount before
		/// rounding; e.g. 200 at 10% gives -20.
		/// </summary>
		public double _Discount
		{
			get
			{
				if (this._DiscountPct == 0)
					return 0;
				else
					return GLVat.Round((this._LineAmount * this._DiscountPct / -100.00), _RoundTo100);
			}
		}
		/// <summary>
		/// VAT is computed on the discounted _Amount; e.g. 180 at 25% gives 45, and it is 0 when
		/// _NoVAT is set.
		/// </summary>
		public double _VatAmount
		{
			get
			{
				if (_NoVAT)
					return 0;
				else
					return GLVat.Round((this._Amount * this._VatPct / 100.00), _RoundTo100);
			}
		}
		public SubscriptionInvoice() { }

		public int CompanyId
		{
    	get
			{
				return this._CompanyId;
			}
			set
			{
				if (this._CompanyId == 0)
					this._CompanyId = value;
			}
		}
	}

	/// <summary>
	/// Invoice line whose fields are delta-encoded against the line written or read just before it
	/// in the same stream.
	/// </summary>
	public class SubscriptionInvoiceLine : TorlatecBaseEntity
	{
		int _CompanyId;
		int _Sid;
		public string _CompanyName;
		public string _UserName;
		public string _Text;
		public int _Comp;
		public int _Uid;
		public DateTime _Date;
		public short _LineNumber;
		public double _Amount;
		public SubscriptionProduct _Product;
		public SubscriptionPackage _Package;

		public Type BaseEntityType()
		{
			return typeof(SubscriptionInvoiceLine);
		}
		public int Version(int ClientAPIVersion)
		{
			return ClientAPIVersion < 74 ? 1 : 2;
		}

		public int ClassId()
		{
			return 311;
		}
		/// <summary>
		/// A flag bit marks each field that differs from the previous line stored in clientParm,
		/// and only marked fields are written. The first line in a stream has no previous line, so
		/// every field is marked (0x3f, plus 0x40 in format 2).
		/// </summary>
		public void saveFields(CustomWriter w, int SaveVersion)
		{
			byte flags;
			SubscriptionInvoiceLine parentRecord = w.clientParm as SubscriptionInvoiceLine;
			if (parentRecord != null)
			{
				flags = 0;
				if (_Sid != parentRecord._Sid) flags |= 0x01;
				if (_Uid != parentRecord._Uid) flags |= 0x02;
				if (_Comp != parentRecord._Comp) flags |= 0x04;
				if (_Date != parentRecord._Date) flags |= 0x08;
				if (_Product != parentRecord._Product) flags |= 0x10;
				if (_Amount != parentRecord._Amount) flags |= 0x20;
				// The package bit is only used in format 2, because format 1 carries no package
				// byte.
				if (_Package != parentRecord._Package && SaveVersion >= 2) flags |= 0x40;
			}
			else
			{
				flags = 0x3f;
				if (SaveVersion >= 2)
					flags |= 0x40;
			}

			// Bit 0x80 marks that text follows; it is used only in format 2 and only when there is
			// text.
			if (SaveVersion >= 2 && _Text != null)
				flags |= 0x80;

			w.write(flags);
			if ((flags & 0x01) != 0) StreamingManager.writeNum(_Sid, w);
			if ((flags & 0x02) != 0) { Streaming.writeNum(_Uid, w); Streaming.writeString(_UserName, w); }
			if ((flags & 0x04) != 0) { Streaming.writeNum(_Comp, w); Streaming.writeString(_CompanyName, w); }
			if ((flags & 0x08) != 0) Streaming.writeSmallDate(_Date, w);
			if ((flags & 0x10) != 0) w.write((byte)_Product);
			// Package (0x40) is written before amount (0x20); loadFields reads them in this same
			// order, not in bit order.
			if ((flags & 0x40) != 0) w.write((byte)_Package);
			if ((flags & 0x20) != 0) StreamingManager.writeMoney(_Amount, w);
			// The line number is always written and never delta-encoded.
			StreamingManager.writeShortId(_LineNumber, w);
			if ((flags & 0x80) != 0)
			{
				if (_Text != null)
					Streaming.writeString(_Text, w);
				else
					w.writeByte(0);
			}
			// Remembers this line so that the next saveFields call on the same writer compares
			// against it.
			w.clientParm = this;
		}
		/// <summary>
		/// Each field without its flag bit is copied from the previous line in clientParm. The
		/// first line read must therefore carry every bit, because copying sid, user, company, date
		/// or amount from a null previous line throws NullReferenceException.
		/// </summary>
		public void loadFields(CustomReader r, int SavedWithVersion)
		{
			if (SavedWithVersion < 1 || SavedWithVersion > 2)
				VersionException.Exit(this, SavedWithVersion);

			var parentRecord = r.clientParm as SubscriptionInvoiceLine;
			var flags = r.readByte();
			if ((flags & 0x01) != 0)
				_Sid = (int)r.readNum();
			else
				_Sid = parentRecord._Sid;

			if ((flags & 0x02) != 0)
			{
				_Uid = Streaming.readNum32Null(r);
				_UserName = r.readString();
			}
			else
			{
				_Uid = parentRecord._Uid;
				_UserName = parentRecord._UserName;
			}

			if ((flags & 0x04) != 0)
			{
				_Comp = (int)r.readNum();
				_CompanyName = r.readString();
			}
			else
			{
				_Comp = parentRecord._Comp;
				_CompanyName = parentRecord._CompanyName;
			}
			if ((flags & 0x08) != 0)
				_Date = Streaming.readSmallDate(r);
			else
				_Date = parentRecord._Date;
			_CompanyId = r.CompanyId;
			if ((flags & 0x10) != 0)
				_Product = (SubscriptionProduct)r.readByte();
			else if (parentRecord != null)
				_Product = parentRecord._Product;
			if ((flags & 0x40) != 0)
				_Package = (SubscriptionPackage)r.readByte();
			else if (parentRecord != null)
				_Package = parentRecord._Package;
			if ((flags & 0x20) != 0)
				_Amount = StreamingManager.readMoney(r);
			else
				_Amount = parentRecord._Amount;
			_LineNumber = StreamingManager.readShortId(r);
			// With no text bit, _Text is not copied from the previous line and keeps its current
			// value.
			if ((flags & 0x80) != 0)
				_Text = r.readString();
			// Makes this line the base for decoding the next line from the same reader.
			r.clientParm = this;
		}
		public SubscriptionInvoiceLine() { }
		public int CompanyId
		{
			get
			{
				return this._CompanyId;
			}
			set
			{
				if (this._CompanyId == 0)
					this._CompanyId = value;
			}
		}
		public int Sid
		{
			get
			{
				return _Sid;
			}
		}
	}

	/// <summary>
	/// Price list for one partner, identified by _Pid, holding currency, country and VAT percent.
	/// </summary>
	public class SubscriptionPricelist : TorlatecChildEntity
	{
		int _CompanyId;
		int _Pid;
		public Currencies _Currency;
		public CountryCode _Country;
		public double _VatPct;

    public bool MasterIsSet() { return _Pid != 0; }
		public Type GetMaster()
		{
			return typeof(Distributor);
		}
		/// <summary>
		/// CompanyId comes from any master; Pid and country are taken only from a Partner whose
		/// __PType() returns 3.
		/// </summary>
		public void SetMaster(TorlatecBaseEntity MasterEntity)
		{
			this._CompanyId = MasterEntity.CompanyId;
			var p = MasterEntity as Partner;
			if (p != null && p.__PType() == 3 /*distributor*/)
			{
				_Pid = p.Pid;
				_Country = p._CountryId;
			}
		}
		public Type BaseEntityType()
		{
			return typeof(SubscriptionPricelist);
		}

		/// <summary>
		/// Equal by _Pid when both ids are nonzero; otherwise the == operator decides.
		/// </summary>
		public override bool Equals(object obj)
		{
			SubscriptionPricelist other = obj as SubscriptionPricelist;
			if (other != null && other._Pid != 0 && this._Pid != 0)
				return this._Pid == other._Pid;
			return this == other;
		}
		public override int GetHashCode()
		{
			return _Pid;
		}


		/// <summary>
		/// Only one format exists, and loadFields rejects every other number.
		/// </summary>
		public int Version(int ClientAPIVersion)
		{
			return 1;
		}

		public int ClassId()
		{
			return 317;
		}
		/// <summary>
		/// Writes Pid, VAT percent, then currency and country as single bytes, in the order
		/// loadFields reads them.
		/// </summary>
		public void saveFields(CustomWriter w, int SaveVersion)
		{
			StreamingManager.writeNum(_Pid, w);
			Streaming.writeMoney(_VatPct, w);
			w.write((byte)_Currency);
			w.write((byte)_Country);
		}
		public void loadFields(CustomReader r, int SavedWithVersion)
		{
			if (SavedWithVersion != 1)
				VersionException.Exit(this, SavedWithVersion);
			_Pid = (int)r.readNum();
			_VatPct = Streaming.readMoney16Null(r);
			_CompanyId = r.CompanyId;
			_Currency = (Currencies)r.readByte();
			_Country = (CountryCode)r.readByte();
		}
		public SubscriptionPricelist() { }

		public int CompanyId
    {
			get
			{
				return this._CompanyId;
			}
			set
			{
				if (this._CompanyId == 0)
					this._CompanyId = value;
			}
		}
		public int Pid
		{
			get
			{
				return _Pid;
			}
		}
	}
}
