/*
 * Fetches the standard account list for the current company through one service call and returns
 * it as a task.
 */
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.API.Service;

namespace Torlatec.API.GeneralLedger
{
    public class StandardGLAccountAPI : BaseAPI
    {
        public StandardGLAccountAPI(BaseAPI api) : base(api) { }
        public StandardGLAccountAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity)
        {
        }

        static global::System.Guid GetStandardGLAccountGuid = new global::System.Guid("620c88e6-1e73-4684-9faa-12c5673ada94");
        /// <summary>
        /// Only the runtime type of obj is used, to build the result array. A failed call does not
        /// fault the task: it records InternalError in _LastError and completes with null, so
        /// callers must check for null.
        /// </summary>
        public Task<StandardGLAccount[]> Load(StandardGLAccount obj)
        {
            var req = InitCall(GetStandardGLAccountGuid);
            StreamingManager.writeNum(CompanyId, req.WriteStream);
            var tcs = new TaskCompletionSource<StandardGLAccount[]>();
            var resp = Call(req);
            resp.ContinueWith(t =>
           {
               if (t.IsFaulted)
               {
                   _LastError = ErrorCodes.InternalError;
                   tcs.TrySetResult(null);
               }
               else
               {
                   var objs = (StandardGLAccount[])StreamingManager.ToArray(obj.GetType(), unpack(t.Result), 88, CompanyId);
                   tcs.TrySetResult(objs);
               }
           }, TaskContinuationOptions.None);
            return tcs.Task;
        }
    }
}
