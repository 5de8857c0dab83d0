/*
 * Serves as the base for API classes that reach the service through a Session and a Company. The
 * constructor checks and resolves the company. After that, a call follows a fixed order: InitCall
 * checks the login, records the call guid and gets a stream from the session; one of the Call
 * variants sends it over session.ServiceConnection; and unpack or UnpackCompression turns the
 * reply into an error code, entities or a reader. _LastError copies every new error code into the
 * session, and OnCall subscribers are invoked through callEvent with the guid from the latest
 * InitCall.
 */
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using System.Threading.Tasks;
using System;
using Torlatec.Common.Utility;

namespace Torlatec.API.Service
{
    #region    BaseAPI

    /// <summary>
    /// Contains helper methods for accessing the Torlatec Business API. Your own API classes should be derived from the BaseAPI class
    /// </summary>
    public abstract class BaseAPI
    {
        /// <summary>
        /// The Guid is the one passed to the most recent InitCall on this instance.
        /// </summary>
        public delegate void ApiCallHandler(BaseAPI sender, Guid method, Task task, object[] args);
        public event ApiCallHandler OnCall;

        /// <summary>
        /// With this option, continuations of a task do not run inline on the thread that completes
        /// it.
        /// </summary>
        public const TaskCreationOptions TaskCreationOptionsDefault = TaskCreationOptions.RunContinuationsAsynchronously;

        /// <summary>
        ///  Gets API version number
        /// </summary>
        public virtual byte Version { get { return 1; } }

        /// <summary>
        ///  Reference to the session being used
        /// </summary>
        public readonly Session session;
        /// <summary>
        ///  Reference to the company object being used
        /// </summary>
        public readonly Torlatec.DataModel.Company CompanyEntity;
        /// <summary>
        /// Throws NullReferenceException when no company is set.
        /// </summary>
        public int CompanyId { get { return CompanyEntity.RowId; } }

        /// <summary>
        /// A repeated value returns early, so the session is neither updated nor given a new
        /// takecare value. When the value changes, it is copied to session._LastError before any
        /// mapping. NoStreamForReturn is stored locally as NoLogin with takecare 10, so LastError
        /// reads NoLogin while the session holds NoStreamForReturn.
        /// </summary>
        protected Common.ErrorCodes _LastError 
        {
            get { return __LastError; }
            set
            {
                if (__LastError == value)
                    return;

                session._LastError = value;

                if (value == ErrorCodes.NoStreamForReturn)
                {
                    session.takecare = 10;
                    __LastError = ErrorCodes.NoLogin;
                    return;
                }
                // NoLogin sets takecare to 1 and records NoLogin in __LastError.
                if (value == ErrorCodes.NoLogin)
                {
                    session.takecare = 1;  // we have not taken the strem, so take it next time !!
                    __LastError = ErrorCodes.NoLogin;
                    return;
                }

                __LastError = value;
            }
        }
        
        protected internal bool hasEventHandler { get { return OnCall != null; } }
        /// <summary>
        /// Invokes OnCall without a null check, so callers test hasEventHandler first; with no
        /// subscribers this throws.
        /// </summary>
        protected internal void callEvent(Task task, params object[] args)
        {
            OnCall(this, CurrentCall, task, args);
        }

        /// <summary>
        /// Returns a task that has already completed with err.
        /// </summary>
        protected internal static Task<ErrorCodes> RetErr(ErrorCodes err)
        {
            var tcs = new TaskCompletionSource<ErrorCodes>();
            tcs.TrySetResult(err);
            return tcs.Task;
        }

        /// <summary>
        /// Reads Result through reflection, so a Task&lt;T&gt; yields its value boxed. If the
        /// runtime task type has no public Result property, GetProperty returns null and the call
        /// throws.
        /// </summary>
        public async Task<object> GetOnCallResult(Task task)
        {
            await task.ConfigureAwait(false);
            var value = task.GetType().GetProperty("Result").GetValue(task);
            return value;
        }

        /// <summary>
        /// For an Async function/suroutine, that is completed with error, call this method to get the errors. The function itself return ErrorCodes.
        /// </summary>
        /// <returns>For each Error found StandardError entity is retruned</returns>
        public Task<Torlatec.Common.StandardError[]> GetErrors()
        {
            return session.GetErrors();
        }

        /// <summary>
        /// Gets the errorcode for the last operation performed on the API
        /// </summary>
        public ErrorCodes LastError { get { return __LastError; } }

        /// <summary>
        /// When set, UnpackCompression reads one extra byte after the records into
        /// session.takecare, but only against the Live target.
        /// </summary>
        protected internal bool _checkWarning;
        /// <summary>
        /// Overwritten by every UnpackCompression call.
        /// </summary>
        public bool QueryTruncated;

        /// <summary>
        /// Default false, need to set before query is run.
        /// </summary>
        public bool NoCompression;

        /// <summary>
        /// Constructor
        /// </summary>
        protected internal BaseAPI(BaseAPI api) : this(api.session, api.CompanyEntity, false)
        {
            OnCall = api.OnCall;
        }

        protected internal BaseAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : this(session, CompanyEntity, true)
        {
        }

        /// <summary>
        /// A null company falls back to the session's default company. A company whose IdKey
        /// differs from 123 is rejected. A company not loaded through GetCompany is replaced by
        /// Company.Get(RowId) when that finds one. If it is still not loaded, it is rejected unless
        /// checkForCode is false or session.NoCheck is set.
        /// </summary>
        protected internal BaseAPI(Session session, Torlatec.DataModel.Company CompanyEntity, bool checkForCode)
        {
            if (CompanyEntity == null)
                CompanyEntity = session?.DefaultCompany;

            if (CompanyEntity != null)
            {
                if (CompanyEntity.IdKey != 123)
                    throw new TorlatecException("Not a valid Company");

                if (!CompanyEntity.LoadedInGetCompany)
                {
                    CompanyEntity = global::Torlatec.DataModel.Company.Get(CompanyEntity.RowId) ?? CompanyEntity;
                }
                if (checkForCode && !session.NoCheck && !CompanyEntity.LoadedInGetCompany)
                    throw new TorlatecException("Company object is not from GetCompany() or OpenCompany()");
            }

            this.CompanyEntity = CompanyEntity;
            this.session = session;
        }

        /// <summary>
        /// Set by InitCall and passed to OnCall subscribers.
        /// </summary>
        Guid CurrentCall;
        Common.ErrorCodes __LastError;

        protected internal void CompanyErr(int CompanyId)
        {
            // Always throws; it reports 0 as the API's company when none is set.
            throw new TorlatecException(string.Format("Api and Classes have different Companies. {0}, {1}", CompanyEntity != null ? CompanyEntity.RowId : 0, CompanyId));
        }
        protected internal void CompanyErr(TorlatecBaseEntity rec)
        {
            CompanyErr(rec.CompanyId);
        }

        protected internal void CheckCompany(TorlatecBaseEntity rec)
        {
            if (rec == null)
                return;
            if (CompanyEntity == null)
                throw new TorlatecException("Company is not set");

            // A record with CompanyId 0 is accepted for any company.
            if (rec.CompanyId != CompanyId && rec.CompanyId != 0)
                CompanyErr(rec);
        }

        protected internal void CheckCompany(TorlatecStreamableEntity rec)
        {
            var comp = (rec as TorlatecBaseEntity).CompanyId;
            // Here any CompanyId of 0 or less passes. The cast assumes rec is also a
            // TorlatecBaseEntity; if it is not, the null reference throws.
            if (comp != CompanyId && comp > 0)
                CompanyErr(comp);
        }

        protected internal void MasterErr()
        {
            throw new TorlatecException("SetMaster is not called for this class");
        }

        /// <summary>
        /// A null buffer means NoConnection. A one-byte buffer is an error code: for example, a
        /// buffer holding the code of NoRecords sets _LastError to NoRecords and returns null. Any
        /// longer buffer sets Succeeded and is decrypted with the session key.
        /// </summary>
        protected internal byte[] unpack(byte[] buf)
        {
            if (buf == null)
            {
                _LastError = ErrorCodes.NoConnection;
                return null;
            }
            if (buf.Length == 1)
            {
                _LastError = (ErrorCodes)buf[0];
                return null;
            }
            _LastError = Common.ErrorCodes.Succeeded;
            return Common.Encryption.Decrypt(buf, session.DecryptionKey);
        }

        /// <summary>
        /// Like the other Call variants, it copies NoCompression onto the stream just before
        /// dispatch, so NoCompression has to be set before the call is made.
        /// </summary>
        protected internal Task<byte[]> Call(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.Call(session, cs);
        }

        protected internal Task<long> CallLong(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.CallLong(session, cs);
        }

        protected internal Task<ErrorCodes> CallErrorCode(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.CallErrorCode(session, cs);
        }
        protected internal Task<ErrorCodes> CallErrorCodeAsync(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.CallErrorCodeAsync(session, cs);
        }

        protected internal byte[] CallSync(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.CallSync(session, cs);
        }

        protected internal long CallSyncLong(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.CallSyncLong(session, cs);
        }

        protected internal Common.ErrorCodes CallSyncErrorCode(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            return session.ServiceConnection.CallSyncErrorCode(session, cs);
        }

        protected internal void CallVoid(StreamingManagerReuse cs)
        {
            cs.NoCompression = NoCompression;
            session.ServiceConnection.CallVoid(session, cs);
        }

        /// <summary>
        /// When the user is not logged in, setting NoLogin also sets session.takecare to 1 before
        /// the exception is thrown.
        /// </summary>
        protected internal StreamingManagerReuse InitCall(Guid callGuid)
        {
            if (!session._LoggendIn)
            {
                _LastError = Common.ErrorCodes.NoLogin;
                throw new TorlatecException("User not logged in");
            }
            this.CurrentCall = callGuid;
            return session.InitCall(callGuid, CompanyEntity != null ? CompanyEntity.RowId : 0, this.Version);
        }

        /// <summary>
        /// With compression on, the buffer needs at least four bytes. Four leading zero bytes mark
        /// an uncompressed payload, and those bytes are skipped. Any other prefix is passed to
        /// Decompress.run.
        /// </summary>
        static StreamingManagerReuse _unpack(byte[] buf, int CompanyId, bool UseCompression)
        {
            if (UseCompression)
            {
                if (buf[0] != 0 || buf[1] != 0 || buf[2] != 0 || buf[3] != 0)
                {
                    var decompress = Decompress.run(buf, CompanyId);
                    return decompress;
                }
                else
                {
                    var man = StreamingManagerReuse.Create(CompanyId, 0, buf);
                    man.Skip(4);
                    return man;
                }
            }
            else
                return StreamingManagerReuse.Create(CompanyId, 0, buf);
        }

        /// <summary>
        /// When unpack yields nothing, NoRecords becomes an empty array of SelectType's runtime
        /// type, while any other error returns null. The warning byte is read only after the
        /// records and only when a result exists. The manager is released only after QueryTruncated
        /// has been read from it.
        /// </summary>
        protected internal TorlatecStreamableEntity[] UnpackCompression(TorlatecStreamableEntity SelectType, byte[] buf, object ClientParm = null, bool InternalUse = false)
        {
            buf = unpack(buf);
            if (buf == null)
            {
                if (_LastError == ErrorCodes.NoRecords)
                    return (TorlatecStreamableEntity[])Array.CreateInstance(SelectType.GetType(), 0);
                return null;
            }
            var man = _unpack(buf, CompanyId, session.UseCompression);
            man.InternalUse = InternalUse;
            man.clientParm = ClientParm;
            man.UpdateInto = SelectType;
            man.TableCache = Torlatec.DataModel.Company.GetStandardTableCache(CompanyId);
            var result = man.ToArray(SelectType.GetType());

            if (result != null && _checkWarning && session.Connection.Target == APITarget.Live)
                session.takecare = man.readByte();    // check control/warning code

            QueryTruncated = man.QueryTruncated;
            man.Release();
            return result;
        }

        /// <summary>
        /// The manager is handed to the reader rather than released here. NoRecords produces a
        /// reader with no manager.
        /// </summary>
        protected internal StreamingQueryReader<T> UnpackCompressionReader<T>(Type SelectType, byte[] buf, object ClientParm = null) where T : class, TorlatecStreamableEntity
        {
            buf = unpack(buf);
            if (buf == null)
            {
                if (_LastError == ErrorCodes.NoRecords)
                    return new StreamingQueryReader<T>(null, SelectType);
                return null;
            }
            var man = _unpack(buf, CompanyId, session.UseCompression);
            man.clientParm = ClientParm;
            return new StreamingQueryReader<T>(man, SelectType);
        }

        public void ReportException(Exception ex)
        {
            ReportException(ex, null);
        }

        public void ReportException(Exception ex, string Comment)
        {
            // Passes CompanyEntity.CompanyId, or 0 with no company, and does nothing when there is
            // no session.
            session?.ReportException(ex, Comment, CompanyEntity != null ? CompanyEntity.CompanyId : 0);
        }

        /// <summary>
        /// Requires a company to be set. A table with no cache is left as it is.
        /// </summary>
        protected internal void setCacheDirty(Type table)
        {
            var cache = CompanyEntity.GetCache(table);
            if (cache != null)
                cache.IsUpdated = true;
        }
    }
    #endregion
}
