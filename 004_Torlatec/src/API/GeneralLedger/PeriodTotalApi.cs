using System;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using static Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    /// <summary> GLPeriodSums API to manage period sum lines in Torlatec.
    ///Read more about <a href='Generating_Periodesum_from_excel.htm#periodesum'> Generating Periodesum from excel </a></summary>
    /// <example> This will generate period sums for the period 01/01/2017 to 31/07/2017.
    ///    ```cs
    ///    PeriodTotalAPI perAPI = new PeriodTotalAPI(api);
    ///    var fromDate = DateTime.Parse("01/01/2017").Date;
    ///    var toDate = DateTime.Parse("31/07/2017").Date;
    ///    var periodSums = perAPI.Generate(fromDate, toDate);
    ///    ```
    /// </example>
    public class PeriodTotalAPI : BaseAPI
    {
        static Guid GeneratePeriodGuid = new Guid("48d1f9e1-2619-4fb4-8ae0-9f8eb1e457ba");

        /// <summary>Constructor taking BaseAPI as parameter</summary>
        /// <param name="api">API object, which has been initialized for an active session and active company.</param>
        public PeriodTotalAPI(BaseAPI api) : base(api) { }

        #region Constructor
        ///<summary> Constructor taking Session and a company entity as arguments.</summary>
        ///<param name="session">Active session to Torlatec Server</param>
        ///<param name="CompanyEntity">The company on Torlatec server which is active in current session</param>
        public PeriodTotalAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        #endregion

        /// <summary> Generate PeriodSum lines for the page period between the arguments and return results in the GLPeriodSum array.
        ///Read more about <a href='Generating_Periodesum_from_excel.htm#periodesum'> Generating Periodesum from excel </a></summary>
        /// <para>
        ///Read more
        /// <a href='Generating_Periodesum_from_excel.htm#periodesum'> Generating Periodesum from excel </a>
        ///</para>
        public global::System.Threading.Tasks.Task<GLPeriodSum[]> Generate(DateTime FromDate, DateTime ToDate)
        {
            // Both dates go out as small dates, so times of day are not sent; pass dates with the
            // time part removed.
            var reuse = InitCall(GeneratePeriodGuid);
            Streaming.writeSmallDate(FromDate, reuse);
            Streaming.writeSmallDate(ToDate, reuse);
            TaskCompletionSource<GLPeriodSum[]> tcs = new TaskCompletionSource<GLPeriodSum[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(reuse).ContinueWith(e =>
            {
                if (e.IsFaulted || e.IsCanceled)
                {
                    _LastError = ErrorCodes.DatabaseException;
                    // A failed call completes with null rather than faulting; callers check for
                    // null and read LastError.
                    tcs.TrySetResult(null);
                }
                else
                {
                    try
                    {
                        tcs.TrySetResult((GLPeriodSum[])StreamingManager.ToArray(typeof(GLPeriodSum), unpack(e.Result), 88, base.CompanyId));
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }
    }
}
