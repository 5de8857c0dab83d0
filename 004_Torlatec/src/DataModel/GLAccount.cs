/*
 * Holds one general-ledger account record and moves it to and from a versioned binary stream. Many
 * options are packed into bit fields of _Flags, _DimUsed and AttachmentFlags, and masking
 * properties read and write them. Version maps a client API level to a save version. saveFields
 * writes fixed fields, then a presence bitmask, then only the flagged optional fields, and
 * loadFields must read them back in exactly that order, using a cached copy of the same row when
 * one exists. User-defined fields live either as raw _CustomFields bytes or as a parsed
 * TableFieldDataRow, which is built lazily when first needed and preferred over the bytes.
 */
namespace Torlatec.DataModel
{
  using Torlatec.Common;
  using System;
  using System.Collections.Generic;
  using Torlatec.ClientTools.DataModel;
  using static Torlatec.Script.parser;

  public class GLAccount : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
  {
    /// <summary>
    /// Balances are stored as whole hundredths; CurBalance and PrevBalance divide by 100, so 12345
    /// reads as 123.45.
    /// </summary>
    public long _CurBalance;
    public long _PrevBalance;
    /// <summary>
    /// Bit 0 backs HasNotes and bit 1 HasDocs; the byte is streamed only when it is nonzero.
    /// </summary>
    byte AttachmentFlags;
    public const int CLASSID = 4;

    /// <summary>
    /// Set from the master, the writer or the reader; the CompanyId setter only fills it while it
    /// is still 0.
    /// </summary>
    int _CompanyId;
    int _RowId;
    public string _Account;
    public string _Name;
    public byte _AccountType;
    public byte _SystemAccount;
    /// <summary>
    /// Bit layout: 0 blocked in journal, 1 blocked, 2 page break, 3 percentage, 4–5 mandatory tax,
    /// 6–7 default offset account type, 8–9 debit/credit preference, 10 hide in balance, 11 the
    /// DATEV flag.
    /// </summary>
    public short _Flags;
    /// <summary>
    /// Bits 0–4 mark dimensions 1–5 as used, bits 8–12 mark them mandatory, and bit 15 backs
    /// _MandatoryCategory.
    /// </summary>
    public short _DimUsed;
    public string _DefaultOffsetAccount;
    public string _PrimoAccount;
    public string _PrCategory;
    public string _Vat;
    public string _SumInfo;
    public int _SaveTotal;
    public Currencies _Currency;
    public string _VatOperation;
    public string _LegalIdent;
    public string _Withholding;
    public string _ExternalNo;
    public string _ExternalName;
    public string _Lookup;
    public string _StandardAccount;
    public string _ConsolidationAccount;
    public DateTime _Reconciled;
    public string _Dim1;
    public string _Dim2;
    public string _Dim3;
    public string _Dim4;
    public string _Dim5;
    /// <summary>
    /// Streamed only together with a nonzero _Currency, and only from save version 7.
    /// </summary>
    public float Exchangerate;
    /// <summary>
    /// Raw user-field bytes as last loaded; once the parsed userFields row exists, it takes
    /// precedence on read and on save.
    /// </summary>
    byte[] _CustomFields;

    /// <summary>
    /// Adopts the master's company and clears the row id to 0, so the account counts as unsaved; a
    /// null master leaves both untouched. It writes _CompanyId directly, bypassing the CompanyId
    /// setter's only-when-zero rule.
    /// </summary>
    public void SetMaster(TorlatecBaseEntity MasterEntity)
    {
      if (MasterEntity != null)
      {
        this._CompanyId = MasterEntity.CompanyId;
        this._RowId = 0;
      }
    }

    public double CurBalance { get { return _CurBalance / 100d; } }
    public double PrevBalance { get { return _PrevBalance / 100d; } }
    public string KeyStr { set { _Account = value; } get { return _Account; } }
    /// <summary>
    /// Accounts whose type is at or below ProfitAndLoss are shown framed, so the name "Assets"
    /// becomes "*** Assets ***"; _PostingAccount is the exact complement of this test.
    /// </summary>
    public string KeyName { get { return _AccountType <= (byte)GLAccountTypes.ProfitAndLoss ? "*** " + _Name + " ***" : _Name; } }
    public string PropertyOfKeyStr { get { return "Account"; } }

    public DateTime UpdatedAt { get; set; }
    public Object Attachment { get; set; }
    public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); } }
    public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); } }
    /// <summary>
    /// Two accounts with nonzero row ids are equal when the ids match; when both are unsaved (row
    /// id 0), only the same instance counts. Anything that is not a GLAccount gives item null, and
    /// the final comparison is then false.
    /// </summary>
    public override bool Equals(object obj)
    {
      var item = obj as GLAccount;
      if (item != null)
      {
        if (item._RowId == 0 && this._RowId == 0)
          return this == item;
        return this._RowId == item._RowId;
      }
      return this == item;
    }
    /// <summary>
    /// The hash is the row id, so all unsaved accounts share hash 0, and the hash changes once a
    /// row id is assigned.
    /// </summary>
    public override int GetHashCode() => this._RowId;

    public GLAccountTypes AccountTypeEnum { get { return (GLAccountTypes)_AccountType; } set { _AccountType = (byte)value; } }
    public SystemAccountTypes SystemAccountEnum { get { return (SystemAccountTypes)_SystemAccount; } set { _SystemAccount = (byte)value; } }

    public bool _IsDCAccount { get { return _AccountType == (byte)GLAccountTypes.DebtorsControlAccount || _AccountType == (byte)GLAccountTypes.CreditorsControlAccount; } }
    public bool _IsVatAccount { get { return _SystemAccount == (byte)SystemAccountTypes.VatToPay || _SystemAccount == (byte)SystemAccountTypes.VatToReceive || _SystemAccount == (byte)SystemAccountTypes.VatDue; } }
    public bool _PostingAccount { get { return _AccountType > (byte)GLAccountTypes.ProfitAndLoss; } }
    public bool _IsRounding { get { return _SystemAccount == (byte)SystemAccountTypes.RoundingExpense || _SystemAccount == (byte)SystemAccountTypes.RoundingReceive || _SystemAccount == (byte)SystemAccountTypes.RoundingPurchase || _SystemAccount == (byte)SystemAccountTypes.ForReconciliation; } }
    /// <summary>
    /// Two type ranges count as cost accounts; both rely on the numeric order of the GLAccountTypes
    /// members, so reordering that enum changes the result.
    /// </summary>
    public bool _IsCostAccount { get { return (_AccountType >= (byte)GLAccountTypes.CostAccount && _AccountType <= (byte)GLAccountTypes.CostAccountPO) || (_AccountType >= (byte)GLAccountTypes.FixedAssetsAccount && _AccountType <= (byte)GLAccountTypes.ExpenseAccountPO); } }
    public bool _IsSalesAccount { get { return _AccountType >= (byte)GLAccountTypes.DebtorsEURBalance && _AccountType <= (byte)GLAccountTypes.CreditorsNonEURBalance; } }

    /// <summary>
    /// Bits 0–3 are independent booleans; each setter clears its bit, then ORs it back in when the
    /// value is true.
    /// </summary>
    public bool _BlockedInJournal { get { return (_Flags & 1) != 0; } set { _Flags = (short)((_Flags & ~1) | (value ? 1 : 0)); } }
    public bool _Blocked { get { return (_Flags & 2) != 0; } set { _Flags = (short)((_Flags & ~2) | (value ? 2 : 0)); } }
    public bool _PageBreak { get { return (_Flags & 4) != 0; } set { _Flags = (short)((_Flags & ~4) | (value ? 4 : 0)); } }
    public bool _Percentage { get { return (_Flags & 8) != 0; } set { _Flags = (short)((_Flags & ~8) | (value ? 8 : 0)); } }
    /// <summary>
    /// Two-bit field at bits 4–5, with mask ((1&lt;&lt;2)-1)&lt;&lt;4 = 0x30. Setting value 2
    /// clears those bits and ORs in (2&amp;3)&lt;&lt;4 = 0x20; a _Flags of 0x25 reads back as
    /// (0x25&amp;0x30)&gt;&gt;4 = 2. Values above 3 keep only their low two bits.
    /// </summary>
    public VatOptions _MandatoryTax { get { return (VatOptions)((_Flags & (((1 << 2) - 1) << 4)) >> 4); } set { _Flags = (short)(_Flags & ~(((1 << 2) - 1) << 4) | ((byte)value & 3) << 4); } }
    /// <summary>
    /// Same two-bit pattern at bits 6–7 (mask 0xC0); loadFields reads this value before it chooses
    /// the key type for _DefaultOffsetAccount.
    /// </summary>
    public GLJournalAccountType _DefaultOffsetAccountType { get { return (GLJournalAccountType)((_Flags & (((1 << 2) - 1) << 6)) >> 6); } set { _Flags = (short)(_Flags & ~(((1 << 2) - 1) << 6) | ((byte)value & 3) << 6); } }
    /// <summary>
    /// Same two-bit pattern at bits 8–9, mask 0x300.
    /// </summary>
    public DebitCreditPreference _DebetCredit { get { return (DebitCreditPreference)((_Flags & (((1 << 2) - 1) << 8)) >> 8); } set { _Flags = (short)(_Flags & ~(((1 << 2) - 1) << 8) | ((byte)value & 3) << 8); } }
    public bool _HideInBalance { get { return (_Flags & (1 << 10)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 10)) | (value ? (1 << 10) : 0)); } }
    public bool _DATEVAuto { get { return (_Flags & (1 << 11)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 11)) | (value ? (1 << 11) : 0)); } }
    /// <summary>
    /// Shares _DimUsed with the per-dimension bits, at bit 15, above the used (0–4) and mandatory
    /// (8–12) ranges.
    /// </summary>
    public bool _MandatoryCategory { get { return (_DimUsed & (1 << 15)) != 0; } set { _DimUsed = (short)((_DimUsed & ~(1 << 15)) | (value ? (1 << 15) : 0)); } }

    /// <summary>
    /// The dimension index is 1-based, and anything outside 1–5 reads as false. The tested bit is
    /// index-1+offset, so GetDimMandatory(3) tests bit 10, mask 0x400.
    /// </summary>
    bool GetBit(int index, int offset)
    {
      if (index < 1 || index > 5)
        return false;

      return (_DimUsed & (1 << (index - 1 + offset))) != 0;
    }
    /// <summary>
    /// Out-of-range indexes are ignored silently, leaving _DimUsed unchanged.
    /// </summary>
    void SetBit(int index, int offset, bool value)
    {
      if (index < 1 || index > 5)
        return;

      var mask = (short)(1 << (index - 1 + offset));
      this._DimUsed = (short)((this._DimUsed & ~mask) | (value ? mask : 0));
    }
    public string AccountNumber { get { return _Account; } set { _Account = value; } }
    public bool GetDimUsed(int index)
    {
      return GetBit(index, 0);
    }
    public void SetDimUsed(int index, bool value)
    {
      SetBit(index, 0, value);
    }
    public bool GetDimMandatory(int index)
    {
      return GetBit(index, 8);
    }
    public void SetDimMandatory(int index, bool value)
    {
      SetBit(index, 8, value);
    }

    /// <summary>
    /// Maps a client API level to the save version: below 60 gives 5, 60–65 gives 6, 66–76 gives 7,
    /// and 77 or above gives 8. loadFields accepts versions 5 to 8.
    /// </summary>
    public int Version(int ClientAPIVersion)
    {
      if (ClientAPIVersion < 66)
      {
        if (ClientAPIVersion < 60)
          return 5;

        return 6;
      }
      else if (ClientAPIVersion < 77)
        return 7;
      else
        return 8;
    }
    public int ClassId() { return CLASSID; }
    /// <summary>
    /// Fixed fields come first, then a presence bitmask, then only the optional fields whose bit is
    /// set. The write order here differs from the bit order and must match loadFields step for
    /// step, or every later field is misread.
    /// </summary>
    public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
    {
      w.writeNum(_RowId);
      w.write(_Account);
      w.write(_Name);
      w.writeByte(_AccountType);
      // Before version 6 only the low byte of _Flags is written, so bits 8–11 (debit/credit
      // preference, hide in balance, DATEV) do not survive.
      if (SaveVersion >= 6)
        w.writeNum(_Flags);
      else
        w.writeByte((byte)_Flags);
      w.writeByte(_SystemAccount);
      w.writeNum(_DimUsed);
      int presentFlags = 0;
      if (Streaming.HasValue(_SaveTotal)) presentFlags |= 0x1; // _SaveTotal
      if (_SumInfo != null) presentFlags |= 0x2; // _SumInfo
      if (_ExternalNo != null) presentFlags |= 0x4; // _ExternalNo
      if (_Vat != null) presentFlags |= 0x8; // _Vat
      if (_DefaultOffsetAccount != null) presentFlags |= 0x10; // _DefaultOffsetAccount
      if (_VatOperation != null) presentFlags |= 0x20; // _VatOperation
      // Legal ident and withholding are flagged only for the two control-account types; on other
      // accounts these values can be set but are never written.
      if (_AccountType == (byte)GLAccountTypes.CreditorsControlAccount || _AccountType == (byte)GLAccountTypes.DebtorsControlAccount)
      {
        if (_LegalIdent != null) presentFlags |= 0x40; // _LegalIdent
        if (_Withholding != null) presentFlags |= 0x80; // _Withholding
      }
      if (_PrimoAccount != null) presentFlags |= 0x100; // _PrimoAccount
      if (_PrCategory != null) presentFlags |= 0x200; // _PrCategory
      // Currency 0 counts as absent, and its exchange rate is then not written either.
      if (_Currency != (Currencies)0) presentFlags |= 0x400; // _Currency
      if (AttachmentFlags != 0) presentFlags |= 0x800; // Flags for attachment or notes
      if (Streaming.HasValue(_Reconciled)) presentFlags |= 0x1000; // _Reconciled
      if (_ExternalName != null) presentFlags |= 0x2000; // _ExternalName
      if (_Lookup != null) presentFlags |= 0x4000; // _Lookup
      if (_Dim1 != null) presentFlags |= 0x10000; // _Dim1
      if (_Dim2 != null) presentFlags |= 0x20000; // _Dim2
      if (_Dim3 != null) presentFlags |= 0x40000; // _Dim3
      if (_Dim4 != null) presentFlags |= 0x80000; // _Dim4
      if (_Dim5 != null) presentFlags |= 0x100000; // _Dim5
      if (_StandardAccount != null) presentFlags |= 0x200000; // _StandardAccount
      if (_ConsolidationAccount != null) presentFlags |= 0x400000; // _ConsolidationAccount
      w.writeNum(presentFlags);
      if ((presentFlags & 0x1) != 0)
        w.writeNum(_SaveTotal);
      if ((presentFlags & 0x2) != 0)
        w.writeNotNullStr(_SumInfo);
      if ((presentFlags & 0x4) != 0)
        w.writeNotNullStr(_ExternalNo);
      if ((presentFlags & 0x2000) != 0)
        w.writeNotNullStr(_ExternalName);
      if ((presentFlags & 0x4000) != 0)
        w.writeNotNullStr(_Lookup);
      if ((presentFlags & 0x400000) != 0)
        w.writeNotNullStr(_ConsolidationAccount);
      // Attachment flags sit between the strings and the balances in the stream, not in bit order.
      if ((presentFlags & 0x800) != 0)
        w.writeByte(AttachmentFlags);
      // Both balances are always written, whatever the bitmask holds.
      w.writeNum(_CurBalance);
      w.writeNum(_PrevBalance);
      if ((presentFlags & 0x8) != 0)
        w.writeNotNullStr(_Vat);
      if ((presentFlags & 0x10) != 0)
        w.writeNotNullStr(_DefaultOffsetAccount);
      if ((presentFlags & 0x20) != 0)
        w.writeNotNullStr(_VatOperation);
      if ((presentFlags & 0x40) != 0)
        w.writeNotNullStr(_LegalIdent);
      if ((presentFlags & 0x80) != 0)
        w.writeNotNullStr(_Withholding);
      if ((presentFlags & 0x100) != 0)
        w.writeNotNullStr(_PrimoAccount);
      if ((presentFlags & 0x200) != 0)
        w.writeNotNullStr(_PrCategory);
      if ((presentFlags & 0x400) != 0)
      {
        w.writeByte((byte)_Currency);
        // Streams older than version 7 carry the currency byte without the rate.
        if (SaveVersion >= 7)
          w.write(Exchangerate);
      }
      if ((presentFlags & 0x1000) != 0)
        Streaming.writeSmallDate(_Reconciled, w);
      if ((presentFlags & 0x10000) != 0)
        w.writeNotNullStr(_Dim1);
      if ((presentFlags & 0x20000) != 0)
        w.writeNotNullStr(_Dim2);
      if ((presentFlags & 0x40000) != 0)
        w.writeNotNullStr(_Dim3);
      if ((presentFlags & 0x80000) != 0)
        w.writeNotNullStr(_Dim4);
      if ((presentFlags & 0x100000) != 0)
        w.writeNotNullStr(_Dim5);
      if ((presentFlags & 0x200000) != 0)
        w.writeNotNullStr(_StandardAccount);

      // These account types are forced to NoVat. _Flags has already been written above, so this
      // changes only the in-memory value, which the next save then writes.
      if (_AccountType == (byte)GLAccountTypes.TaxRecTaxPayCostProd || _AccountType == (byte)GLAccountTypes.CreditorsControlAccount || _AccountType == (byte)GLAccountTypes.CreditorsTax_WHD || _AccountType <= (byte)GLAccountTypes.ProfitAndLoss ||
              _AccountType == (byte)GLAccountTypes.HeadlineDebit || _AccountType == (byte)GLAccountTypes.HeadlineCredit)
        _MandatoryTax = VatOptions.NoVat;

      // The writer's company becomes this record's company, replacing any earlier value.
      _CompanyId = w.CompanyId;
      // Parsed user fields take precedence over the raw _CustomFields bytes. Either form is only
      // written from version 8 on.
      if (SaveVersion >= 8 && userFields != null)
      {
        // A null pack result is written as a single 0 byte in place of the block.
        var sm = userFields.PackFieldsInStreamingManager(UserFieldDef());
        if (sm != null)
        {
          w.writeBytes(sm);
          sm.Release();
        }
        else
          w.writeByte(0);
      }
      else if (SaveVersion >= 8)
        Streaming.writeBytes(_CustomFields, w);
    }
    /// <summary>
    /// Reads fields in exactly the order saveFields writes them. Optional fields whose bit is clear
    /// are reset to null, 0 or MinValue so nothing from a previous load lingers. The exceptions are
    /// Exchangerate and, before version 8, the custom fields.
    /// </summary>
    public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
    {
      if (SavedWithVersion < 5 || SavedWithVersion > 8)
        VersionException.Exit(this, SavedWithVersion);
      _CompanyId = r.CompanyId;
      _RowId = (int)r.readNum();
      // Looks up the same company, type and row id in the company cache, and hands the cached
      // record's values to the string and byte readers; without a cached entry, the record reads
      // against itself.
      var cached = (GLAccount)Company.GetRecordFromCache(_CompanyId, typeof(GLAccount), _RowId) ?? this;

      _Account = Streaming.readString(r, cached._Account, 20);
      _Name = Streaming.readString(r, cached._Name, 50);
      _AccountType = (byte)r.readByte();
      if (SavedWithVersion >= 6)
        _Flags = (short)r.readNum();
      else
        _Flags = (short)r.readByte();
      _SystemAccount = (byte)r.readByte();
      _DimUsed = (short)r.readNum();
      // Type values 0–2 never keep a system account type.
      if (_AccountType <= 2)
        _SystemAccount = 0;

      // Read after _Flags, because the key type of the default offset account depends on bits 6–7
      // of it.
      var presentFlags = (int)r.readNum();

      if ((presentFlags & 0x1) != 0)
        _SaveTotal = Streaming.readNum32Null(r);
      else
        _SaveTotal = 0;
      if ((presentFlags & 0x2) != 0)
        _SumInfo = Streaming.readString(r, cached._SumInfo, 500);
      else
        _SumInfo = null;
      if ((presentFlags & 0x4) != 0)
        _ExternalNo = Streaming.readString(r, cached._ExternalNo, 20);
      else
        _ExternalNo = null;
      if ((presentFlags & 0x2000) != 0)
        _ExternalName = Streaming.readString(r, cached._ExternalName, 150);
      else
        _ExternalName = null;
      if ((presentFlags & 0x4000) != 0)
        _Lookup = Streaming.readString(r, cached._Lookup, 10);
      else
        _Lookup = null;
      if ((presentFlags & 0x400000) != 0)
        _ConsolidationAccount = Streaming.readString(r, cached._ConsolidationAccount, 20);
      else
        _ConsolidationAccount = null;
      if ((presentFlags & 0x800) != 0)
        AttachmentFlags = r.readByte();
      else
        AttachmentFlags = 0;
      _CurBalance = r.readNum();
      _PrevBalance = r.readNum();
      if ((presentFlags & 0x8) != 0)
        _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
      else
        _Vat = null;
      // Bits 6–7 select the lookup type: GLAccount, Debtor, and any other value Creditor.
      if ((presentFlags & 0x10) != 0)
        _DefaultOffsetAccount = Streaming.ReadKeyStr(r, _DefaultOffsetAccountType == GLJournalAccountType.GLAccount ? typeof(GLAccount) : (_DefaultOffsetAccountType == GLJournalAccountType.Debtor ? typeof(Debtor) : typeof(Creditor)));
      else
        _DefaultOffsetAccount = null;
      if ((presentFlags & 0x20) != 0)
        _VatOperation = Streaming.ReadKeyStr(r, typeof(GLVatType));
      else
        _VatOperation = null;
      if ((presentFlags & 0x40) != 0)
        _LegalIdent = Streaming.readString(r, cached._LegalIdent, 12);
      else
        _LegalIdent = null;
      if ((presentFlags & 0x80) != 0)
        _Withholding = Streaming.ReadKeyStr(r, typeof(Withholding));
      else
        _Withholding = null;
      if ((presentFlags & 0x100) != 0)
        _PrimoAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
      else
        _PrimoAccount = null;
      if ((presentFlags & 0x200) != 0)
        _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
      else
        _PrCategory = null;
      if ((presentFlags & 0x400) != 0)
      {
        _Currency = (Currencies)r.readByte();
        // When the currency is absent or the stream is older than version 7, Exchangerate keeps
        // whatever value it had.
        if (SavedWithVersion >= 7)
          Exchangerate = r.readSingle();
      }
      else
        _Currency = 0;
      if ((presentFlags & 0x1000) != 0)
        _Reconciled = Streaming.readSmallDateNull(r);
      else
        _Reconciled = DateTime.MinValue;
      if ((presentFlags & 0x10000) != 0)
        _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
      else
        _Dim1 = null;
      if ((presentFlags & 0x20000) != 0)
        _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
      else
        _Dim2 = null;
      if ((presentFlags & 0x40000) != 0)
        _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
      else
        _Dim3 = null;
      if ((presentFlags & 0x80000) != 0)
        _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
      else
        _Dim4 = null;
      if ((presentFlags & 0x100000) != 0)
        _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
      else
        _Dim5 = null;
      if ((presentFlags & 0x200000) != 0)
        _StandardAccount = Streaming.ReadKeyStr(r, typeof(GLStandardCharOfAccount));
      else
        _StandardAccount = null;

      if (SavedWithVersion >= 8)
      {
        // The parsed row is reused from the cache only when the bytes are reported unchanged and
        // the reader is not flagged InternalUse. Otherwise it is dropped and later rebuilt lazily
        // from the new bytes.
        _CustomFields = Streaming.readBytes(cached._CustomFields, r, out bool same);
        if (!same || r.InternalUse)
          userFields = null;
        else
          userFields = cached.userFields;
      }
    }

    /// <summary>
    /// Prefers the parsed row. With no row and no bytes it returns null without creating a row;
    /// otherwise UserField builds a row from the bytes and keeps it.
    /// </summary>
    public object GetUserFieldIdx(int index)
    {
      if (userFields != null) return userFields[index];
      return _CustomFields == null ? null : UserField[index];
    }

    public Int64 GetUserFieldInt64(int index)
    {
      // Uses the same fallback as GetUserFieldIdx; a null row is handed to the helper when neither
      // form exists.
      return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    public DateTime GetUserFieldDateTime(int index)
    {
      return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    public DateTime? GetUserFieldDateTimeNull(int index)
    {
      return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    public double GetUserFieldDouble(int index)
    {
      return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    public float GetUserFieldSingle(int index)
    {
      return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    public bool GetUserFieldBoolean(int index)
    {
      return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    public string GetUserFieldString(int index)
    {
      return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
    }
    /// <summary>
    /// The name overloads resolve the index through the company's field definitions for table 4,
    /// then delegate to the index overloads.
    /// </summary>
    public Int64 GetUserFieldInt64(string Name)
    {
      return GetUserFieldInt64(GetUserFieldIndex(Name));
    }

    public DateTime GetUserFieldDateTime(string Name)
    {
      return GetUserFieldDateTime(GetUserFieldIndex(Name));
    }
    public DateTime? GetUserFieldDateTimeNull(string Name)
    {
      return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));
    }
    public double GetUserFieldDouble(string Name)
    {
      return GetUserFieldDouble(GetUserFieldIndex(Name));
    }
    public float GetUserFieldSingle(string Name)
    {
      return GetUserFieldSingle(GetUserFieldIndex(Name));
    }
    public bool GetUserFieldBoolean(string Name)
    {
      return GetUserFieldBoolean(GetUserFieldIndex(Name));
    }
    public string GetUserFieldString(string Name)
    {
      return GetUserFieldString(GetUserFieldIndex(Name));
    }
    public void SetUserFieldInt64(string Name, Int64 value)
    {
      SetUserFieldInt64(GetUserFieldIndex(Name), value);
    }
    public void SetUserFieldDateTime(string Name, DateTime value)
    {
      SetUserFieldDateTime(GetUserFieldIndex(Name), value);
    }
    public void SetUserFieldDateTimeNull(string Name, DateTime? value)
    {
      SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value);
    }
    public void SetUserFieldDouble(string Name, double value)
    {
      SetUserFieldDouble(GetUserFieldIndex(Name), value);
    }
    public void SetUserFieldSingle(string Name, float value)
    {
      SetUserFieldSingle(GetUserFieldIndex(Name), value);
    }
    public void SetUserFieldBoolean(string Name, bool value)
    {
      SetUserFieldBoolean(GetUserFieldIndex(Name), value);
    }
    public void SetUserFieldString(string Name, string value)
    {
      SetUserFieldString(GetUserFieldIndex(Name), value);
    }

    /// <summary>
    /// When nothing is stored yet, writing the default value (here 0) is skipped so no row is
    /// built; for example, SetUserFieldInt64(2, 0) on a fresh account changes nothing. Any other
    /// value, or existing bytes, makes UserField create the row.
    /// </summary>
    public void SetUserFieldInt64(int index, Int64 value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (value != 0 || _CustomFields != null) UserField.setValue(index, value);
      }
    }
    /// <summary>
    /// The default here is DateTime.MinValue.
    /// </summary>
    public void SetUserFieldDateTime(int index, DateTime value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (value != DateTime.MinValue || _CustomFields != null) UserField.setValue(index, value);
      }
    }

    public void SetUserFieldDateTimeNull(int index, DateTime? value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (value != null || _CustomFields != null) UserField.setValue(index, value);
      }
    }

    public void SetUserFieldDouble(int index, double value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (value != 0 || _CustomFields != null) UserField.setValue(index, value);
      }
    }
    public void SetUserFieldSingle(int index, float value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (value != 0 || _CustomFields != null) UserField.setValue(index, value);
      }
    }
    public void SetUserFieldBoolean(int index, bool value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (value || _CustomFields != null) UserField.setValue(index, value);
      }
    }
    /// <summary>
    /// Null and empty strings are both treated as the default.
    /// </summary>
    public void SetUserFieldString(int index, string value)
    {
      if (userFields != null) userFields.setValue(index, value);
      else
      {
        if (!String.IsNullOrEmpty(value) || _CustomFields != null) UserField.setValue(index, value);
      }
    }

    /// <summary>
    /// Parsed user fields; null until UserField, SetUserFields or a cache hit in loadFields
    /// supplies a row.
    /// </summary>
    private TableFieldDataRow userFields;

    public int UserFieldTableId() { return 4; }
    public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, 4); }

    public int GetUserFieldIndex(string Name)
    {
      return TableField.GetUserFieldIndex(_CompanyId, 4, Name);
    }
    public object GetUserField(string Name)
    {
      return TableField.GetUserField(_CompanyId, 4, UserField, Name);
    }
    /// <summary>
    /// Always goes through UserField, so it builds the row even when nothing is stored.
    /// </summary>
    public bool SetUserField(string Name, Object value)
    {
      return TableField.SetUserField(_CompanyId, 4, UserField, Name, value);
    }
    /// <summary>
    /// Also forces row creation, unlike the typed setters.
    /// </summary>
    public void SetUserFieldIdx(int index, object value)
    {
      UserField[index] = value;
    }
    /// <summary>
    /// Returns the field definitions, not the values.
    /// </summary>
    public IEnumerable<UserDefinedField> UserFields => UserFieldDef();

    /// <summary>
    /// Reads the field as a string key and resolves it in the given table for this company.
    /// </summary>
    public IdKey FieldUserMasterRef(int index, int TableId)
    {
      return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
    }
    public IdKey FieldMasterRef(int index, Type RefType)
    {
      return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
    }

    /// <summary>
    /// Replaces the parsed row; _CustomFields is left as it is, but a version 8 save packs this row
    /// instead.
    /// </summary>
    public void SetUserFields(object[] Values) { userFields = new TableFieldDataRow(Values); }
    /// <summary>
    /// Built on first access from _CustomFields, the company and table 4, then kept, so later
    /// changes to _CustomFields are not seen until userFields is reset.
    /// </summary>
    public TableFieldDataRow UserField { get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, 4)); } set { userFields = value; } }
    public Type BaseEntityType() { return typeof(GLAccount); }

    /// <summary>
    /// Only the first nonzero assignment sticks; later sets are ignored while _CompanyId is
    /// nonzero.
    /// </summary>
    public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    public int RowId { get { return _RowId; } set { _RowId = value; } }
    public string SumInfo { get { return _SumInfo; } }
    public int SaveTotalInIndex { get { return _SaveTotal; } }
  }
}
