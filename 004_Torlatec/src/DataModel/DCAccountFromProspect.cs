/*
 * Copies a CRM prospect's identity, address, contact, dimension, grouping and pricing data into an
 * account.
 */
using Newtonsoft.Json;
namespace Torlatec.DataModel
{
    using Torlatec.Common;
    using Torlatec.Script;
    using Torlatec.API.GeneralLedger;
    using Torlatec.API.Service;
    using Torlatec.Common.Attributes;

    public abstract partial class DCAccount : TorlatecStreamableEntity, ITableFieldData
    {
        /// <summary>
        /// Overwrites each listed field, including with nulls, and leaves balances, flags, RowId,
        /// account number and custom fields as they are; the prospect's group goes into _CrmGroup,
        /// not _Group.
        /// </summary>
        public void CopyFrom(CrmProspect prospect)
        {
            _Name = prospect._Name;
            _Address1 = prospect._Address1;
            _Address2 = prospect._Address2;
            _Address3 = prospect._Address3;
            _City = prospect._City;
            _ZipCode = prospect._ZipCode;
            _LegalIdent = prospect._LegalIdent;
            _EAN = prospect._EAN;
            _Country = prospect._Country;
            _VatZone = prospect._VatZone;
            _Currency = prospect._Currency;
            _ContactEmail = prospect._ContactEmail;
            _ContactPerson = prospect._ContactPerson;
            _Phone = prospect._Phone;
            _MobilPhone = prospect._MobilPhone;
            _InvoiceEmail = prospect._InvoiceEmail;
            _Dim1 = prospect._Dim1;
            _Dim2 = prospect._Dim2;
            _Dim3 = prospect._Dim3;
            _Dim4 = prospect._Dim4;
            _Dim5 = prospect._Dim5;
            _EAN = prospect._EAN;
            _Employee = prospect._Employee;
            _ItemNameGroup = prospect._ItemNameGroup;
            _Language = prospect._Language;
            _LayoutGroup = prospect._LayoutGroup;
            _Products = prospect._Products;
            _Interests = prospect._Interests;
            _PriceGroup = prospect._PriceGroup;
            _PriceList = prospect._PriceList;
            _CrmGroup = prospect._Group;
            // Assigned directly, so it skips the CompanyId setter, which accepts a value only
            // while the id is still 0.
            _CompanyId = prospect.CompanyId;
        }
    }
}
