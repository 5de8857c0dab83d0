using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.API.System
{
    public class CrudAPI : QueryAPI
    {

        public static Guid InsertGuid { get { return new Guid("57143CDD-BB58-45CF-830C-E05851CD5836"); } }
        public static Guid UpdateGuid { get { return new Guid("32EAD3C4-827E-474C-9305-8821C9C7CBBE"); } }
        public static Guid DeleteGuid { get { return new Guid("A52D95B7-7AE7-48A5-8FC4-4720AB29D139"); } }
        public static Guid ReadGuid { get { return new Guid("420F8CE2-3E73-482B-8CFD-FFC428660096"); } }

        public static Guid MultiGrud { get { return new Guid("D4175E1C-44FB-42C1-84C6-B71E8E986568"); } }
        public static Guid UpdateSimpleGrud { get { return new Guid("BA7F3D00-B0CF-44F7-8DF1-0CAB6C80BB3B"); } }

        public CrudAPI(BaseAPI api) : base(api) { }
        public CrudAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity)
        {
        }

        /// <summary>
        /// Every crud message starts with one flag byte after the call header: 1 = run as the
        /// logged-on user (background crud off), 2 = no transaction, 4 = ignore key errors.
        /// Example: RunInTransaction false and IgnoreKeyErrors true give 2 | 4 = 6.
        /// </summary>
        StreamingManagerReuse InitCallCrud(Guid callGuid)
        {
            var cs = InitCall(callGuid);
            // Kept so callers can match a later server answer to this request.
            MessageNumber = cs.MessageNumber;

            int flags = _CheckAll ? 1 : 0;
            if (_NoTransaction)
                flags |= 2;
            if (_ignoreKeyErrors)
                flags |= 4;
            cs.writeByte((byte)flags);
            return cs;
        }

        public int MessageNumber;
        bool _CheckAll, _NoTransaction, _ignoreKeyErrors;

        /// <summary>
        /// determine whether the crud is executed as a background user. Default is that background crud's are enabled
        /// </summary>
        public bool AllowBackgroundCrud
        {
            get { return !_CheckAll; }
            set { _CheckAll = !value; }
        }
        /// <summary>
        /// if set to true, then all cruds are executed a single transaction. The transaction result is send with the last message
        /// </summary>
        public bool RunInTransaction
        {
            get { return !_NoTransaction; }
            set { _NoTransaction = !value; }
        }
        /// <summary>
        /// if set to true, allow some errors to be ignored (ex. ErrorCodes.RecordExists).<br/>
        /// Example: <br/>
        /// When trying to add a record using Insert(record) :<br/>
        /// ... the server returns an error as the record already exists.<br/>
        /// But when IgnoreKeyErrors is set, then server will instead Update the record<br/>
        /// This useful when trying to add a record, and not knowing whether the record already exists on the server
        /// </summary>
        public bool IgnoreKeyErrors
        {
            get { return _ignoreKeyErrors; }
            set { _ignoreKeyErrors = value; }
        }

        public bool IsMasterSet(TorlatecBaseEntity record)
        {
            // A record with CompanyId 0 has not been loaded from the server yet; only then must a
            // child entity have its master set.
            if (record.CompanyId == 0)
                if (record is TorlatecChildEntity child && !child.MasterIsSet())
                        return false;
            return true;
        }

        public void SetMaster(TorlatecChildEntity Child, TorlatecBaseEntity MasterEntity)
        {
            if (Child != null)
                Child.SetMaster(MasterEntity);
        }

        public bool IsMasterSet(IEnumerable<TorlatecBaseEntity> Entities)
        {
            foreach (var rec in Entities)
            {
                if (rec.CompanyId == 0)
                {
                    if (rec is TorlatecChildEntity child && !child.MasterIsSet())
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// <para>Insert registers a new object in the Torlatec database</para>
        /// <para>The object entity may be a master-file object or subtype of </para>
        /// so that child-object which needs a master is altered correctly
        /// <param name="record">any entity object from the table data model</param> 
        /// </summary>
        /// <returns>returns an ErrorCode value (default is no error). When using Wait(), then the received value will be returned</returns>
        public Task<ErrorCodes> Insert(TorlatecBaseEntity record)
        {
            CheckChild(record);
            var r = crud(record, null, null, InsertGuid, CacheUpdateAction.Add);
            if (hasEventHandler)
                callEvent(r, record);
            return r;
        }

        public Task<ErrorCodes> SetImportSize(TorlatecBaseEntity record, int Count)
        {
            var cs = InitCall(new Guid("7E806AF5-1862-4C04-9C42-8A2A3C774808"));
            StreamType(cs, record.BaseEntityType());
            cs.writeNum(Count);

            return CallErrorCode(cs);
        }

        public void InsertNoResponse(TorlatecBaseEntity record)
        {
            CheckChild(record);
            var cs = prepCrud(record, null, InsertGuid, CacheUpdateAction.Add);
            if (cs != null)
                CallVoid(cs);
        }

        void CheckChild(TorlatecBaseEntity record)
        {
            // Only records loaded under another company are checked; records of this company or
            // not yet loaded (0) pass unchanged.
            if (record.CompanyId != CompanyId && record.CompanyId != 0)
            {
                if (record is TorlatecChildEntity child)
                {
                    CheckCompany(record);
                    if (!child.MasterIsSet())
                    {
                        // The return inside the nested block leaves the method either way;
                        // MasterErr reports the error and the insert still goes ahead in the
                        // caller.
                        MasterErr();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// updates the object stored as loaded, with the object value in modified
        /// </summary>
        /// <param name="loaded">object must be loaded using the company, which this CrudAPI is created for</param>
        /// <param name="modified">contains the new values to be used. The recordId (unique key) parameter is not checked and may be altered</param>
        /// <returns>returns an ErrorCode value (default is no error). When using Wait(), then the received value will be returned</returns>
        public Task<ErrorCodes> Update(TorlatecBaseEntity loaded, TorlatecBaseEntity modified)
        {
            // Two-object update needs the loaded record to come from this company; a record with
            // CompanyId 0 was never loaded and is refused.
            if (loaded.CompanyId == CompanyId)
            {
                var r = crud(loaded, modified, modified, UpdateGuid, CacheUpdateAction.Update);
                if (hasEventHandler)
                    callEvent(r, loaded, modified);
                return r;
            }
            return recordNotSelected(loaded);
        }
        public void UpdateNoResponse(TorlatecBaseEntity loaded, TorlatecBaseEntity modified)
        {
            if (loaded.CompanyId == CompanyId)
            {
                var cs = prepCrud(loaded, modified, UpdateGuid, CacheUpdateAction.Update);
                if (cs != null)
                    CallVoid(cs);
            }
            else
                recordNotSelected(loaded);
        }
        /// <summary>
        /// updates the object, with the object value in modified
        /// </summary>
        /// <param name="loaded">object must be loaded using the company, which this CrudAPI is created for</param>
        /// <returns>returns an ErrorCode value (default is no error). When using Wait(), then the received value will be returned</returns>
        public Task<ErrorCodes> Update(TorlatecBaseEntity modified)
        {
            // The single-object update lets the server supply the loaded record, so a not yet
            // loaded record (CompanyId 0) is allowed.
            if (modified.CompanyId == CompanyId || modified.CompanyId == 0)
            {
                var r = crud(modified, null, null, UpdateSimpleGrud, CacheUpdateAction.Update);
                if (hasEventHandler)
                    callEvent(r, modified);
                return r;
            }
            return recordNotSelected(modified);
        }
        /// <summary>
        /// updates the object, with the object value in modified
        /// </summary>
        /// <param name="loaded">object must be loaded using the company, which this CrudAPI is created for</param>
        public void UpdateNoResponse(TorlatecBaseEntity modified)
        {
            if (modified.CompanyId == CompanyId || modified.CompanyId == 0)
            {
                var cs = prepCrud(modified, null, UpdateSimpleGrud, CacheUpdateAction.Update);
                if (cs != null)
                    CallVoid(cs);
            }
            else
                recordNotSelected(modified);
        }
        /// <summary>The same as Update(TorlatecBaseEntity loaded, TorlatecBaseEntity modified),<br/>
        /// but instead of updating 'modified', then modified is copied to the object 'updateInto' using reflection<br/>
        /// At next update, then the object loaded is updated with the object value from 'updateInto'<br/>
        /// </summary>
        public Task<ErrorCodes> Update(TorlatecBaseEntity loaded, TorlatecBaseEntity modified, TorlatecBaseEntity updateInto)
        {
            if (loaded.CompanyId == CompanyId)
            {
                var r = crud(loaded, modified, updateInto, UpdateGuid, CacheUpdateAction.Update);
                if (hasEventHandler)
                    callEvent(r, loaded, modified, updateInto);
                return r;
            }
            return recordNotSelected(loaded);
        }

        /// <summary>
        /// <para>Read retrieves the object specified by the unique key in the object 'record'</para>
        /// <para>If the unique key is not set (ex. Invoice.InvoiceAccount = "1000"), then an error is returned</para>
        /// <para>'record' will contain the unique key (and other fields if the table supports it). If the record isn't found, the record will contain the unique key</para>
        /// </summary>
        /// <param name="record">Entity object, which must be IdKey</param>
        /// <returns>returns an ErrorCode value (default is no error). When using Wait(), then the received value will be returned</returns>
        public Task<ErrorCodes> Read(TorlatecBaseEntity record)
        {
            // An IdKey with neither a key string nor a row id cannot identify a server row, so the
            // call fails without a round trip.
            if (record is IdKey key && key.KeyStr == null && key.RowId == (uint)0)
                return RetErr(ErrorCodes.RecordNotInCache);
            var r = crud(record, null, null, ReadGuid, CacheUpdateAction.Update);
            if (hasEventHandler)
                callEvent(r, record);
            return r;
        }

        static Task<ErrorCodes> recordSizeExceeded(StreamingManagerReuse cs)
        {
            cs?.Release();
            return RetErr(ErrorCodes.RecordSizeExceededServer);
        }
        static Task<ErrorCodes> recordNotSelected(StreamingManagerReuse cs)
        {
            cs?.Release();
            return RetErr(ErrorCodes.RecordNotFromThisCompany);
        }

        /// <summary>
        /// Returns an error task only for unloaded records; for another company it leaves the
        /// result to CheckCompany and returns null, which callers return as is.
        /// </summary>
        Task<ErrorCodes> recordNotSelected(TorlatecBaseEntity loaded)
        {
            if (loaded.CompanyId == 0)
                return recordNotSelected((StreamingManagerReuse)null);
            CheckCompany(loaded);
            return null;
        }

        StreamingManagerReuse prepCrud(TorlatecBaseEntity record, TorlatecBaseEntity Changed, Guid method, CacheUpdateAction action)
        {
            var cs = InitCallCrud(method);
            // A single-record message marks its record count as 1 before the type and record.
            cs.writeByte((byte)1);
            StreamTypeAndRecord(cs, record);
            if (Changed != null)
            {
                CheckCompany(Changed);
                cs.ToStream(Changed);
                // The cache is filled with the modified object, since that holds the values the
                // server will store.
                record = Changed;
            }
            // The NoResponse path updates the cache at once, before the server answers, because no
            // reply is awaited.
            if (record is IdKey)
                UpdateCache(new TorlatecBaseEntity[] { record }, action);

            return cs;
        }

        Task<ErrorCodes> crud(TorlatecBaseEntity record, TorlatecBaseEntity Changed, TorlatecBaseEntity updateInto, Guid method, CacheUpdateAction action)
        {
            var cs = InitCallCrud(method);

            cs.writeByte((byte)1);
            StreamTypeAndRecord(cs, record);

            if (Changed != null)
            {
                CheckCompany(Changed);
                cs.ToStream(Changed);
            }

            // RunContinuationsAsynchronously keeps callers awaiting the task from running inline
            // on the network continuation thread.
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            var msg = Call(cs);
            msg.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    // A faulted call is recorded as ServerNotFound and the exception is passed on
                    // to the task, so Wait() rethrows instead of returning a code.
                    _LastError = ErrorCodes.ServerNotFound;
                    tcs.TrySetException(e.Exception);
                    return;
                }

                ErrorCodes err = ErrorCodes.Succes;
                var rec1 = unpack(e.Result);
                if (rec1 != null)
                {
                    // The key is taken before the reply is copied in, so the cache can find the
                    // entry under its old key if the update changed it.
                    var key = (record as IdKey)?.KeyStr;
                    // Reply values are written into updateInto when given, else into the sent
                    // record, so the caller's object reflects the server state.
                    var updated = StreamingManager.ToArray(new TorlatecBaseEntity[] { updateInto ?? record }, rec1, 88, CompanyId);
                    UpdateCache(updated, action, key);
                }
                else
                    err = _LastError;

                tcs.TrySetResult(err);
            }, TaskContinuationOptions.None);

            return tcs.Task;
        }

        /// <summary>
        /// Delete informs the server, to delete the object associated with the unique key in the object 'record'.
        /// </summary>
        /// <param name="record">Entity object, which must be IdKey</param>
        /// <returns>returns an ErrorCode value (default is no error). When using Wait(), then the received value will be returned</returns>
        public Task<ErrorCodes> Delete(TorlatecBaseEntity record)
        {
            if (record.CompanyId != CompanyId && record.CompanyId != 0)
                return recordNotSelected(record);
            var cs = InitCallCrud(DeleteGuid);
            cs.writeByte((byte)1);
            StreamTypeAndRecord(cs, record);
            var msg = CallErrorCode(cs);
            // Only IdKey tables are cached, so other records skip the continuation; the cache
            // entry is removed only after the server reports success.
            if (record is IdKey)
            {
                msg.ContinueWith((e) =>
                {
                    if (e.IsFaulted)
                    {
                        _LastError = ErrorCodes.ServerNotFound;
                        return;
                    }
                    if (e.Result == ErrorCodes.Succes)
                    {
                        UpdateCache(new TorlatecBaseEntity[] { record }, CacheUpdateAction.Delete);
                        _LastError = ErrorCodes.Succes;
                    }
                    else
                        _LastError = e.Result;
                }, TaskContinuationOptions.None);
            }
            if (hasEventHandler)
                callEvent(msg, record);
            return msg;
        }
        public void DeleteNoResponse(TorlatecBaseEntity record)
        {
            if (record.CompanyId != CompanyId && record.CompanyId != 0)
            {
                recordNotSelected(record);
                return;
            }
            var cs = InitCallCrud(DeleteGuid);
            cs.writeByte((byte)1);
            StreamTypeAndRecord(cs, record);
            CallVoid(cs);
            if (record is IdKey)
                UpdateCache(new TorlatecBaseEntity[] { record }, CacheUpdateAction.Delete);
        }
        public Task<ErrorCodes> Delete(IEnumerable<TorlatecBaseEntity> records)
        {
            var cs = PrepateList(records, DeleteGuid, 1);
            // A null stream means either the list was empty, which counts as success, or a record
            // did not fit the message size.
            if (cs == null)
                return RetErr(SizeExceeded ? ErrorCodes.RecordSizeExceededServer : ErrorCodes.Succes);

            var msg = CallErrorCode(cs);
            // The first record decides whether the list is cached; the lists are expected to hold
            // one table type.
            if (records.FirstOrDefault() is IdKey)
            {
                msg.ContinueWith((e) =>
                {
                    if (e.IsFaulted)
                    {
                        _LastError = ErrorCodes.ServerNotFound;
                        return;
                    }
                    if (e.Result == ErrorCodes.Succes)
                    {
                        UpdateCache(records, CacheUpdateAction.Delete);
                        _LastError = ErrorCodes.Succes;
                    }
                    else
                        _LastError = e.Result;
                }, TaskContinuationOptions.None);
            }
            if (hasEventHandler)
                callEvent(msg, records);
            return msg;
        }
        public void DeleteNoResponse(IEnumerable<TorlatecBaseEntity> records)
        {
            var cs = PrepateList(records, DeleteGuid, 1);
            if (cs != null)
            {
                CallVoid(cs);
                if (records.FirstOrDefault() is IdKey)
                    UpdateCache(records, CacheUpdateAction.Delete);
            }
        }
        Task<ErrorCodes> call(StreamingManagerReuse cs, IEnumerable<TorlatecBaseEntity> lst, CacheUpdateAction action, int[] NumberOfRecords = null, IEnumerable<TorlatecBaseEntity> Deletes = null)
        {
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            var msg = Call(cs);
            msg.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ServerNotFound;
                    tcs.TrySetException(e.Exception);
                    return;
                }

                ErrorCodes err;
                var Status = unpack(e.Result);
                if (Status != null)
                {
                    // Matches reply rows to lst by position; lst must therefore list records in
                    // the same order they were streamed.
                    var updated = StreamingManager.ToArray(lst, Status, 88, CompanyId);

                    if (action != CacheUpdateAction.Execute)
                        UpdateCache(updated, action);
                    else // mixed cruds
                    {
                        // The reply carries results in the order inserts, updates, deletes; offset
                        // walks that flat array, so the slices must be taken in index order 0, 1,
                        // 2.
                        int offset = 0;
                        // NumberOfRecords is indexed by CacheUpdateAction value, so the enum
                        // values Add, Update and Delete must stay 0, 1 and 2 for this cast to pick
                        // the right cache action.
                        for (int i = 0, cruds = NumberOfRecords.Length; i < cruds; i++)
                        {
                            int cnt = NumberOfRecords[i];
                            if (cnt > 0)
                            {
                                // Deleted rows come back without data, so the caller's Deletes
                                // list is used rather than a slice of the reply; offset still
                                // advances so later slices stay aligned.
                                if (i == (int)CacheUpdateAction.Delete)
                                    UpdateCache(Deletes, CacheUpdateAction.Delete);
                                else
                                {
                                    var arr = new TorlatecBaseEntity[cnt];
                                    Array.Copy(updated, offset, arr, 0, cnt);
                                    UpdateCache(arr, (CacheUpdateAction)i);
                                }

                                offset += cnt;
                            }
                        }
                    }
                    err = ErrorCodes.Succes;
                }
                else
                {
                    // No status block in the reply means no rows came back; RecordNotFound is then
                    // read as success because an empty read or update result is not treated as a
                    // failure.
                    err = _LastError;
                    if (err == ErrorCodes.RecordNotFound)
                        err = ErrorCodes.Succes;
                }

                tcs.TrySetResult(err);
            }, TaskContinuationOptions.None);

            return tcs.Task;
        }

        public Task<ErrorCodes> Insert(IEnumerable<TorlatecBaseEntity> records)
        {
            var cs = PrepateList(records, InsertGuid, 2);
            if (cs == null)
                return RetErr(SizeExceeded ? ErrorCodes.RecordSizeExceededServer : ErrorCodes.Succes);

            var msg = call(cs, records, CacheUpdateAction.Add);
            if (hasEventHandler)
                callEvent(msg, records);
            return msg;
        }
        public void InsertNoResponse(IEnumerable<TorlatecBaseEntity> records)
        {
            var cs = PrepateList(records, InsertGuid, 2);
            if (cs != null)
            {
                CallVoid(cs);
                if (records.FirstOrDefault() is IdKey)
                    UpdateCache(records, CacheUpdateAction.Add);
            }
        }

        public Task<ErrorCodes> Read(IEnumerable<TorlatecBaseEntity> records)
        {
            var cs = PrepateList(records, ReadGuid, 0);
            if (cs == null)
                return RetErr(SizeExceeded ? ErrorCodes.RecordSizeExceededServer : ErrorCodes.Succes);
            var msg = call(cs, records, CacheUpdateAction.Update);
            if (hasEventHandler)
                callEvent(msg, records);
            return msg;
        }

        bool SizeExceeded;
        /// <summary>
        /// CheckCompany: 0 = no company check (reads), 1 = plain records (deletes), 2 = child
        /// records whose master must be set (inserts).
        /// </summary>
        StreamingManagerReuse PrepateList(IEnumerable<TorlatecBaseEntity> records, Guid Method, int CheckCompany)
        {
            // Reset here because StreamList sets it on overflow and callers read it after a null
            // return.
            SizeExceeded = false;
            var cs = InitCallCrud(Method);
            if (StreamList(cs, records, CheckCompany) > 0)
                return cs;
            cs.Release();
            return null;
        }
        int StreamList(StreamingManagerReuse cs, IEnumerable<TorlatecBaseEntity> records, int checkCompany)
        {
            // checkCompany: 0 = no check, 1= check normal rec, 2= check child master

            var acnt = records != null ? records.Count() : 0;

            // The count is written before the records, so the enumeration must yield the same
            // number of items twice.
            cs.writeNum(acnt);
            if (acnt == 0)
                return 0;

            int LogOnCompanyId = CompanyId;

            Type type = null;
            foreach (var rec in records)
            {
                // Only records from another company are examined; records of the logon company and
                // records not yet loaded (0) are streamed as they are.
                if (checkCompany > 0 && rec.CompanyId != LogOnCompanyId && rec.CompanyId != 0)
                {
                    // 0 = no check, 1= check normal rec, 2= check child master

                    if (checkCompany == 2)
                    {
                        if (rec is TorlatecChildEntity child)
                        {
                            CheckCompany(rec);
                            if (!child.MasterIsSet())
                            {
                                MasterErr();
                                return 0;
                            }
                        }
                    }
                    else
                    {
                        CheckCompany(rec);
                        return 0;
                    }
                }
                var newType = rec.BaseEntityType();
                // The table type is sent only when it changes; a zero byte means the same type as
                // the previous record. Example: A, A, B sends type A, 0, type B.
                if (newType != type)
                {
                    type = newType;
                    StreamType(cs, type);
                }
                else
                    cs.writeByte0();

                // Each record is size-tested before it is written, so an oversized list stops with
                // SizeExceeded instead of sending a partial message.
                if (cs.TestSecureSize())
                    cs.ToStream(rec);
                else
                {
                    SizeExceeded = true;
                    return 0;
                }
            }
            return acnt;
        }

        /// <summary>
        /// List of items to be update, where each entry in the list contains a loaded (original) and a modified object
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class UpdatePair
        {
            public TorlatecBaseEntity loaded;
            public TorlatecBaseEntity modified;
            /** RowVersion of loaded when update was first executed */
            public int TimeStamp;
            /** RowVersion of loaded when update was executed last time */
            public int SaveStamp;

            /// <summary>
            /// Pairs are equal when they refer to the same modified object instance, so a pair can
            /// be found again by its modified record.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is UpdatePair p)
                    return modified == p.modified;
                return this == obj;
            }

            public override int GetHashCode()
            {
                return modified.GetHashCode();
            }
        }

        public Task<ErrorCodes> Update(IEnumerable<UpdatePair> records)
        {
            var cs = InitCallCrud(UpdateGuid);
            var modified = PrepareUpdate(cs, records);
            if (modified != null)
            {
                var msg = call(cs, modified, CacheUpdateAction.Update);
                if (hasEventHandler)
                    callEvent(msg, records);
                return msg;
            }
            else if (SizeExceeded)
                return recordSizeExceeded(cs);
            return recordNotSelected(cs);
        }

        /// <summary>
        /// Streams each pair as loaded then modified under one type marker, and returns the
        /// modified objects in the same order for matching the reply.
        /// </summary>
        TorlatecBaseEntity[] PrepareUpdate(StreamingManagerReuse cs, IEnumerable<UpdatePair> records)
        {
            SizeExceeded = false;
            // The pairs are enumerated twice, so the sequence must be stable.
            int acnt = records.Count();

            cs.writeNum(acnt);

            Type type = null;
            var modified = new TorlatecBaseEntity[acnt];
            acnt = 0;
            foreach (var r in records)
            {
                modified[acnt++] = r.modified;

                var newType = r.modified.BaseEntityType();
                if (newType != type)
                {
                    type = newType;
                    StreamType(cs, type);
                }
                else
                    cs.writeByte0();

                if (cs.TestSecureSize())
                {
                    CheckCompany(r.loaded);
                    cs.ToStream(r.loaded);
                    CheckCompany(r.modified);
                    cs.ToStream(r.modified);
                }
                else
                {
                    SizeExceeded = true;
                    return null;
                }
            }
            return modified;
        }

        public Task<ErrorCodes> Update(IEnumerable<TorlatecBaseEntity> loaded, IEnumerable<TorlatecBaseEntity> modified)
        {
            var cs = InitCallCrud(UpdateGuid);
            // PackUpdate returns the count sent, 0 for an empty list, or -1 when a record was
            // never loaded.
            var cnt = PackUpdate(loaded, modified, cs);
            if (cnt > 0)
            {
                var msg = call(cs, modified, CacheUpdateAction.Update);
                if (hasEventHandler)
                    callEvent(msg, loaded, modified);
                return msg;
            }
            else if (cnt == 0)
            {
                cs.Release();
                return RetErr(ErrorCodes.Succes);
            }
            return recordNotSelected(cs);
        }
        public void UpdateNoResponse(IEnumerable<TorlatecBaseEntity> loaded, IEnumerable<TorlatecBaseEntity> modified)
        {
            var cs = InitCallCrud(UpdateGuid);
            var cnt = PackUpdate(loaded, modified, cs);
            if (cnt > 0)
            {
                CallVoid(cs);
                if (modified.FirstOrDefault() is IdKey)
                    UpdateCache(modified, CacheUpdateAction.Update);
            }
            else
                cs.Release();
        }
        int PackUpdate(IEnumerable<TorlatecBaseEntity> loaded, IEnumerable<TorlatecBaseEntity> modified, StreamingManagerReuse cs)
        {
            // returns positive number of records send to the server, return 0= no records or -1= error
            var acnt = modified.Count();
            cs.writeNum(acnt);
            if (acnt == 0)
                return 0;
            else
            {
                Type type = null;
                int LogOnCompanyId = CompanyId;

                var e = modified.GetEnumerator();
                foreach (var rec in loaded)
                {
                    var newType = rec.BaseEntityType();
                    if (type == null)
                    {
                        type = newType;
                        StreamType(cs, newType);
                    }
                    else if (type != newType)
                    {
                        type = newType;
                        StreamType(cs, newType);
                    }
                    else
                        cs.writeByte0();

                    if (rec.CompanyId != LogOnCompanyId)
                    {
                        // A record with CompanyId 0 was never loaded and cannot be the base of an
                        // update, so the whole list is rejected with -1.
                        if (rec.CompanyId == 0)
                            return -1;
                        CheckCompany(rec);
                    }
                    cs.ToStream(rec);

                    if (!e.MoveNext())
                        throw new TorlatecException("List of modified is not of same length as loaded");

                    var mod = e.Current;
                    if (mod.CompanyId != LogOnCompanyId)
                    {
                        if (mod.CompanyId == 0)
                            return -1;
                        CheckCompany(mod);
                    }
                    cs.ToStream(mod);
                }
                return acnt;
            }
        }
        int PackUpdate(IEnumerable<TorlatecBaseEntity> modified, StreamingManagerReuse cs)
        {
            // returns positive number of records send to the server, return 0= no records or -1= error

            var acnt = modified.Count();
            cs.writeNum(acnt);
            if (acnt == 0)
                return 0;

            int LogOnCompanyId = CompanyId;
            Type type = null;
            foreach (var rec in modified)
            {
                var newType = rec.BaseEntityType();
                if (newType != type)
                {
                    type = newType;
                    StreamType(cs, newType);
                }
                else
                    cs.writeByte0();

                if (rec.CompanyId != LogOnCompanyId)
                {
                    if (rec.CompanyId == 0)
                        return -1;
                    CheckCompany(rec);
                }
                if (cs.TestSecureSize())
                    cs.ToStream(rec);
                else
                {
                    SizeExceeded = true; ;
                    return -1;
                }
            }
            return acnt;
        }
        /// <summary>
        /// Same as Update but instead of sending a list which contains a loaded (original) and a modified object,<br/>
        /// this uses the object stored on the server as the loaded, and the modified object to be updated.<br/>
        /// The modified object must be a unique object, which contains the unique recordId (key) equivalent to one record on the server. If no unique object on the server can be found, then no object modified is updated.<br/>
        /// This method is most efficient, as no data is either send from server to the client (user), but only the modified object is send from the client (user) to the server
        /// </summary>
        public Task<ErrorCodes> Update(IEnumerable<TorlatecBaseEntity> modified)
        {
            // Reset before packing because PackUpdate sets it but does not clear it.
            SizeExceeded = false;
            var cs = InitCallCrud(UpdateSimpleGrud);
            var cnt = PackUpdate(modified, cs);
            if (cnt > 0)
            {
                var msg = call(cs, modified, CacheUpdateAction.Update);
                if (hasEventHandler)
                    callEvent(msg, modified);
                return msg;
            }
            else if (cnt == 0)
            {
                cs.Release();
                return RetErr(ErrorCodes.Succes);
            }
            else if (SizeExceeded)
                return recordSizeExceeded(cs);
            return recordNotSelected(cs);
        }
        public void UpdateNoResponse(IEnumerable<TorlatecBaseEntity> modified)
        {
            SizeExceeded = false;
            var cs = InitCallCrud(UpdateSimpleGrud);
            var cnt = PackUpdate(modified, cs);
            if (cnt > 0)
            {
                CallVoid(cs);
                if (modified.FirstOrDefault() is IdKey)
                    UpdateCache(modified, CacheUpdateAction.Update);
            }
            else
                cs.Release();
        }

        public Task<ErrorCodes> MultiCrud(IEnumerable<TorlatecBaseEntity> Inserts, IEnumerable<UpdatePair> Updates, IEnumerable<TorlatecBaseEntity> Deletes)
        {
            // multi crud, which supports multiple cruds in one request
            StreamingManagerReuse cs = InitCallCrud(MultiGrud);
            // The leading byte tells the server whether updates come as loaded/modified pairs (1)
            // or as modified records only (0).
            if (Updates != null && Updates.Count() > 0)
                cs.writeByte(1);
            else
                cs.writeByte0();

            int[] NumberOfRecords = new int[3];
            SizeExceeded = false;
            // Inserts are kept first in records so that reply rows line up with the insert count
            // before the update count.
            IEnumerable<TorlatecBaseEntity> records = Inserts;
            if (Inserts != null)
                NumberOfRecords[(int)CacheUpdateAction.Add] = StreamList(cs, Inserts, 2);
            else
                cs.writeByte0();
            if (SizeExceeded)
                return recordSizeExceeded(cs);

            TorlatecBaseEntity[] modified;

            if (Updates != null)
            {
                modified = PrepareUpdate(cs, Updates);
                if (modified == null)
                {
                    if (SizeExceeded)
                        return recordSizeExceeded(cs);
                    return recordNotSelected(cs);
                }
                NumberOfRecords[(int)CacheUpdateAction.Update] = modified.Length;
            }
            else
            {
                modified = null;
                cs.writeByte0();
            }
            if (SizeExceeded)
                return recordSizeExceeded(cs);

            if (Deletes != null)
                NumberOfRecords[(int)CacheUpdateAction.Delete] = StreamList(cs, Deletes, 1);
            else
                cs.writeByte0();
            if (SizeExceeded)
                return recordSizeExceeded(cs);

            // Nothing to send in any section is reported as success without a server call.
            if (NumberOfRecords[0] + NumberOfRecords[1] + NumberOfRecords[2] == 0)
            {
                cs.Release();
                return RetErr(ErrorCodes.Succes);
            }

            if (records == null)
            {
                if (modified != null)
                    records = modified;
                else
                    records = new TorlatecBaseEntity[0];
            }
            else if (modified != null)
            {
                // Inserts then updates, matching the order the sections were streamed; deletes are
                // not included because the reply carries no rows for them.
                var lst = new List<TorlatecBaseEntity>(records.Count() + modified.Length);
                lst.AddRange(records);
                lst.AddRange(modified);
                records = lst;
            }

            var msg = call(cs, records, CacheUpdateAction.Execute, NumberOfRecords, Deletes);
            if (hasEventHandler)
                callEvent(msg, Inserts, Updates, Deletes);
            return msg;
        }
        public Task<ErrorCodes> MultiCrud(IEnumerable<TorlatecBaseEntity> Inserts, IEnumerable<TorlatecBaseEntity> Updates, IEnumerable<TorlatecBaseEntity> Deletes)
        {
            // multi crud, which supports multiple cruds in one request
            StreamingManagerReuse cs = InitCallCrud(MultiGrud);

            // Updates without pairs are always sent as modified records only.
            cs.writeByte0(); // not supported without primary key
            int[] NumberOfRecords = new int[3];
            SizeExceeded = false;
            IEnumerable<TorlatecBaseEntity> records = Inserts;
            if (Inserts != null)
                NumberOfRecords[(int)(CacheUpdateAction.Add)] = StreamList(cs, Inserts, 2);
            else
                cs.writeByte0();
            if (SizeExceeded)
                return recordSizeExceeded(cs);

            if (Updates != null)
            {
                var lstsize = PackUpdate(Updates, cs);
                if (lstsize < 0)
                {
                    if (SizeExceeded)
                        return recordSizeExceeded(cs);
                    return recordNotSelected(cs);
                }
                // Index 1 is CacheUpdateAction.Update, the same slot the other overload fills by
                // name.
                NumberOfRecords[1] = lstsize;
            }
            else
                cs.writeByte0();

            if (Deletes != null)
                NumberOfRecords[(int)(CacheUpdateAction.Delete)] = StreamList(cs, Deletes, 1);
            else
                cs.writeByte0();
            if (SizeExceeded)
                return recordSizeExceeded(cs);

            if (NumberOfRecords[0] + NumberOfRecords[1] + NumberOfRecords[2] == 0)
            {
                cs.Release();
                return RetErr(ErrorCodes.Succes);
            }

            if (records == null)
            {
                if (Updates != null)
                    records = new List<TorlatecBaseEntity>(Updates);  // make a copy
                else
                    records = new TorlatecBaseEntity[0];
            }
            else if (Updates != null)
            {
                var lst = new List<TorlatecBaseEntity>(records.Count() + Updates.Count());
                lst.AddRange(records);
                lst.AddRange(Updates);
                records = lst;
            }

            var msg = call(cs, records, CacheUpdateAction.Execute, NumberOfRecords, Deletes);
            if (hasEventHandler)
                callEvent(msg, Inserts, Updates, Deletes);
            return msg;
        }

        /// <summary>
        /// Assumes rows hold one table: the cache is taken from the first record and rows of any
        /// other table are skipped; a non-IdKey record stops the whole update.
        /// </summary>
        void UpdateCache(IEnumerable<TorlatecBaseEntity> rows, CacheUpdateAction action, string OrgKey = null)
        {
            if (rows == null)
                return;
            int TableId = 0;
            SQLCache Cache = null;
            foreach (var rec in rows)
            {
                if (!(rec is IdKey))
                    return;
                if (Cache == null)
                {
                    TableId = rec.ClassId();
                    Cache = CompanyEntity.GetCache(rec);
                    if (Cache == null)
                        return;
                }
                if (TableId == rec.ClassId())
                    UpdateCache(Cache, rec, action, OrgKey);
            }
        }

        internal static void UpdateCache(SQLCache Cache, TorlatecBaseEntity rec, CacheUpdateAction action, string OrgKey = null)
        {
            if (rec is IdKey key)
            {
                switch (action)
                {
                    case CacheUpdateAction.Add:
                        Cache.Add(key);
                        break;
                    case CacheUpdateAction.Update:
                        // Update falls back to Add when the entry was not found under its original
                        // key, so a renamed record stays in the cache; without an original key a
                        // missed entry is not added.
                        if (!Cache.Update(key, OrgKey) && OrgKey != null)
                            Cache.Add(key);
                        break;
                    case CacheUpdateAction.Delete:
                        Cache.Delete(key);
                        break;
                }
            }
        }

    }
}
