using System;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools;
using Torlatec.Common.Utility;

namespace Torlatec.API.System
{
    /// <summary>
    /// Use the CompanyAPI if you wish to add, delete or change something on a company.
    /// </summary>
    public class CompanyAPI : BaseAPI
    {
        /// <summary>
        /// Initializes the class
        /// </summary>
        public CompanyAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity, false) { }
        public CompanyAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// Copies base data from the company of choice (must have some sort data on the company - cannot be empty)
        /// Copy base is used when a company is created. It is a simple way to automate the process, make life easier when creating a company. You can also copy just some of the base data. 
        /// Do you wish to use it - make a GetCompany, then make your wanted changes and call InsertAsync (with MasterId = Company.Rowid of the company to copy from). When done, then call CopyBaseData with the propper flags. Default when inserting a new company, is create all codes, but that might not be exactly what you want.
        /// </summary>
        /// <param name="FromCompany">Copy base data from this company</param>
        /// <param name="ToCompany">To this company</param>
        /// <param name="CopyDimensions">Write true if dimensions shouled be copied</param>
        /// <param name="CopyTransTypes">Write true if transactions types should be copied</param>
        /// <param name="CopyNummerSerie">Write true if nummerseries should be copied</param>
        /// <param name="CopyPayments">Write true if payment information should be copied</param>
        /// <param name="CopyJournals">Write true if journals should be copied</param>
        /// <param name="CopyGroups">Write true if Creditorgroup and debitorgroup, employeegroup and itemgroup should be copied</param>
        /// <param name="CopyCharOfAccounts">Write true if using the standard naming convention of accounts and group numbers when generating the chart of accounts. The generated accounts will be as follows: </param>
        /// <param name="CopyVat">Write true if VAT codes should be copied</param>
        /// <param name="CopyProject">Write true if project should be copied</param>
        public Task<ErrorCodes> CopyBaseData(Company FromCompany, Company ToCompany, bool CopyDimensions, bool CopyTransTypes, bool CopyNummerSerie, bool CopyPayments,
            bool CopyJournals, bool CopyGroups, bool CopyCharOfAccounts, bool CopyVat, bool CopyProject = false)
        {
            // Copies between two explicit companies by RowId, not the company this API was created
            // with.
            StreamingManagerReuse writer = InitCall(new Guid("DBD8788B-68F0-4234-9149-0F8983DF09A6"));
            writer.writeNum(FromCompany.RowId);
            writer.writeNum(ToCompany.RowId);
            // Each flag sets its own bit; all nine true gives 0x1FF, only dimensions and VAT gives
            // 0x81.
            int i = 0;
            if (CopyDimensions)
                i |= 0x1;
            if (CopyTransTypes)
                i |= 0x2;
            if (CopyNummerSerie)
                i |= 0x4;
            if (CopyPayments)
                i |= 0x8;
            if (CopyJournals)
                i |= 0x10;
            if (CopyGroups)
                i |= 0x20;
            if (CopyCharOfAccounts)
                i |= 0x40;
            if (CopyVat)
                i |= 0x80;
            // CopyProject defaults to false, so callers that pass only the first nine flags never
            // copy projects.
            if (CopyProject)
                i |= 0x100;
            writer.writeNum(i);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Create a copy of your company
        /// </summary>
        /// <param name="name">The name of the new company</param>
        /// <param name="copyTrans">If transactions should be copied to the new company. If false. Only the settings are copied.</param>
        /// <param name="copyPhysicalVouchers">if copyTrans is true, physical vouchers will also be copied, but only if this is true</param>
        /// <returns>ErrorCode</returns>
        public Task<ErrorCodes> CreateCopy(string name, bool copyTrans, bool copyPhysicalVouchers, bool copyAttachments)
        {
            var writer = InitCall(new Guid("6DE68824-3F23-4FA4-B767-C3927EBB4453"));
            writer.writeNum(CompanyId);
            // Bit 1 copies transactions, 2 physical vouchers, 4 attachments; for example copyTrans
            // and copyAttachments give 5.
            byte functions = copyTrans ? (byte)1 : (byte)0;
            // Bit 2 is set even when copyTrans is false; the summary says vouchers are copied only
            // with transactions, which is left to the server.
            if (copyPhysicalVouchers) functions |= 2;
            if (copyAttachments) functions |= 4;
            writer.write(functions);
            writer.write(name);
            return CallErrorCode(writer);
        }


        /// <summary>
        /// Delete the company
        /// </summary>
        public Task<ErrorCodes> Delete()
        {
            return _deleteCompany(false);
        }

        /// <summary>
        /// Recover the company, if deleted
        /// </summary>
        public Task<ErrorCodes> Undelete()
        {
            return _deleteCompany(true);
        }

        /// <summary>
        /// One call serves delete and undelete; the bool tells the server which.
        /// </summary>
        Task<ErrorCodes> _deleteCompany(bool recover)
        {
            var writer = InitCall(new Guid("145D178A-1A43-41F3-A52D-0BDFF8D567A2"));
            writer.write(recover);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Deactivate the company, only if marked as deleted
        /// </summary>
        public Task<ErrorCodes> Deactivate()
        {
            return _deactivateCompany(false);
        }

        /// <summary>
        /// Activate the company, only if marked as deleted
        /// </summary>
        public Task<ErrorCodes> Activate()
        {
            return _deactivateCompany(true);
        }

        /// <summary>
        /// Same pattern as _deleteCompany: true activates, false deactivates.
        /// </summary>
        Task<ErrorCodes> _deactivateCompany(bool recover)
        {
            var writer = InitCall(new Guid("0BAC6CD2-7B1A-46C9-BCA0-82455E8E447A"));
            writer.write(recover);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Forces the servermanager to reload items in the cache for this company. 
        /// Use this command if 1) you have upgrade from the same major version, but lower minor version.
        /// Use this command 2) if you have a reason to believe the manager cant find the items in the cache
        /// </summary>
        public Task<ErrorCodes> RefreshCache()
        {
            var writer = InitCall(new Guid("723C07CB-6114-415A-9A8D-93F373DCADA8"));
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Swaps between setting Settings.DoInvoice on/off. If internal to be manual (not applicable in all countries) or auto invoicing
        /// </summary>
        public Task<ErrorCodes> SwapDoInvoice()
        {
            var writer = InitCall(new Guid("1CCDC82E-6A32-444B-BBE8-720AA3075130"));
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Erases all information in the company with no way to get it back
        /// </summary>
        /// <param name="password">For security you have to enter your password</param>
        public Task<ErrorCodes> EraseCompany(string password)
        {
            // The password goes to the server as a plain string field; no check is done on the
            // client.
            var writer = InitCall(new Guid("3EF94184-DB3E-430E-A305-079CA102A5AE"));
            writer.write(password);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Erases all transactions in the company with no way to get it back
        /// </summary>
        /// <param name="password">For security you have to enter your password</param>
        public Task<ErrorCodes> EraseAllTransactions(string password)
        {
            var writer = InitCall(new Guid("3A65948A-04D9-4451-92BE-AB7365A8160D"));
            writer.write(password);
            return CallErrorCode(writer);
        }

        public Task<ErrorCodes> GDPRCleanup()
        {
            // Same function id as GDPRTextCleanup; this overload ignores any returned data and
            // reports only the error code.
            var writer = InitCall(new Guid("6825AD03-6BD0-40DA-B5BF-F04EF65DEA59"));
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Gets pseudonymized Offers number, inventory number, project number, vouchers and transaction number from a company 
        /// </summary>
        public Task<int[]> GDPRTextCleanup()
        {
            // Sharing GDPRCleanup's id, this variant reads the reply body as a list of row
            // numbers.
            var writer = InitCall(new Guid("6825AD03-6BD0-40DA-B5BF-F04EF65DEA59"));
            // Continuations run asynchronously so awaiting code does not run inside this
            // ContinueWith on the network callback.
            var tcs = new TaskCompletionSource<int[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(writer).ContinueWith(r =>
            {
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    // Unlike most methods in this file, a network fault faults the returned task
                    // instead of giving null.
                    tcs.TrySetException(r.Exception);
                    return;
                }
                int[] pRows;
                var data = unpack(r.Result);
                if (data != null)
                {
                    var reader = StreamingManagerReuse.Create(0, 0, data);
                    // The reply is a count then that many numbers; e.g. 3,10,11,12 gives
                    // {10,11,12}.
                    var arrLen = (int)reader.readNum();
                    pRows = new int[arrLen];
                    for (int i = 0; i < arrLen; i++)
                        pRows[i] = (int)reader.readNum();
                    // Release is called only after all values are read; reading after it is not
                    // done here.
                    reader.Release();
                }
                else
                    pRows = null;
                tcs.TrySetResult(pRows);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Read a document that is an added object
        /// Notice: In most cases it is enough just to use method in NonSQLAPI with the same name, since NonSqlAPI uses debtorid to find the documentuid to use.
        /// Method in CompanyAPI also works if you know the DocumentUID (must be in RowId of tableaddondata)
        /// </summary>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> ReadAttachment(TableAddOnData Doc, Guid Key)
        {
            // Built through session directly with company 0, so the call is not tied to this API's
            // company.
            var writer = session.InitCall(new Guid("5301E558-B560-4D14-B362-D0CD0B483F59"), 0, Version);
            // Exactly the 16 bytes of the Guid are written as the key.
            writer.write(Key.ToByteArray(), 0, 16);
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(writer).ContinueWith(r =>
            {
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    tcs.TrySetException(r.Exception);
                    return;
                }
                ErrorCodes err;
                var data = unpack(r.Result);
                if (data != null)
                {
                    var reader = StreamingManagerReuse.Create(0, 0, data);
                    // The reply is read into the caller's Doc object in place; the result code
                    // only tells whether that happened.
                    reader.ToObject(Doc);
                    reader.Release();
                    err = ErrorCodes.Succes;
                }
                else
                    err = _LastError;
                tcs.TrySetResult(err);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// This sets a key/value pair on a company, that can be set and used by us in our api
        /// You can also set some of your own - if you want to implement some custom security, then you should be able to use this
        /// If you need more keys locked, please contact us
        /// </summary>
        public void SetServerValue(string value, int CompanyId = 0)
        {
            // The company in the call header is this API's company or 0 when none; the CompanyId
            // parameter is written separately in the body.
            var writer = session.InitCall(new Guid("3ACED2F1-7F5D-4690-9EE9-A25C24F8B3BE"), CompanyEntity?.RowId ?? 0, Version);
            writer.writeNum(CompanyId);
            writer.write(value);
            // Fire and forget: no task is returned, so callers cannot wait for the value to be
            // stored or see an error.
            CallVoid(writer);
        }

        /// <summary>
        /// This gets a key/value pair on a company
        /// </summary>
        public Task<string> GetServerValue(int CompanyId = 0)
        {
            var portalUser = session.InitCall(new Guid("41C85E96-4E9D-43CB-ADF6-9A3974C89BC5"), CompanyEntity?.RowId ?? 0, Version);
            portalUser.writeNum(CompanyId);
            var tcs = new TaskCompletionSource<string>();
            var task = Call(portalUser);
            task.ContinueWith(r =>
            {
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    // A network fault gives null, the same as no stored value; only _LastError
                    // tells them apart.
                    tcs.TrySetResult(null);
                }
                else
                {
                    var data = unpack(r.Result);
                    string res;
                    if (data != null)
                    {
                        // The reader is created with the CompanyId parameter, not this API's
                        // company.
                        var reader = StreamingManagerReuse.Create(CompanyId, 0, data);
                        res = reader.readString();
                        reader.Release();
                    }
                    else
                        res = null;
                    tcs.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

    }
}
