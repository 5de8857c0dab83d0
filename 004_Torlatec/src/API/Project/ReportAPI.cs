/*
 * Fetches aggregated project totals with a single server call through GetTrans. The public
 * overloads differ only in their date range, their project range and the aggregation code: 0 for
 * ProjectCategory and 1 for ProjectCatType. A faulted call faults the returned task, and a
 * canceled call cancels it.
 */
using Torlatec.Common;
using System;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.Project
{
    public class ReportAPI : BaseAPI
    {
        public ReportAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity)
        {
        }
        public ReportAPI(BaseAPI api) : base(api)
        {
        }

        /// <summary>
        /// The request starts with a constant byte 1, followed by the dates, the aggregation code
        /// and the project range. The record instance tells UnpackCompression which row type to
        /// build.
        /// </summary>
        private Task<ProjectTotals[]> GetTrans(ProjectTotals record, DateTime From, DateTime To, string fromProj, string toProj, byte Code)
        {
            var cs = InitCall(new Guid("5c8bceda-4ee9-4a74-98ba-4e6c26343d88"));
            cs.write((byte)1);
            Streaming.writeSmallDate(From, cs);
            Streaming.writeSmallDate(To, cs);
            cs.write(Code); // what type of aggregation;
            Streaming.writeString(fromProj, cs);
            Streaming.writeString(toProj, cs);

            var lst = new TaskCompletionSource<ProjectTotals[]>();
            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    lst.TrySetException(e.Exception);
                    return;
                }

                // A canceled call marks the returned task canceled instead of faulted.
                if (e.IsCanceled)
                {
                    lst.TrySetCanceled();
                    return;
                }

                // Errors while unpacking or casting are caught and fault the task, so the task
                // still completes.
                try
                {
                    var arr = (ProjectTotals[])UnpackCompression(record, e.Result);
                    lst.TrySetResult(arr);
                }
                catch (Exception ex)
                {
                    lst.TrySetException(ex);
                }
            }, TaskContinuationOptions.None);
            return lst.Task;
        }

        public Task<ProjectTotals[]> ProjectCategory(ProjectTotals record, DateTime From, DateTime To)
        {
            // Null project bounds are passed through unchanged.
            return GetTrans(record, From, To, null, null, 0);
        }

        public Task<ProjectTotals[]> ProjectCatType(ProjectTotals record, DateTime From, DateTime To)
        {
            return GetTrans(record, From, To, null, null, 1);
        }

        public Task<ProjectTotals[]> ProjectCategory(ProjectTotals record, DateTime From, DateTime To, string FromProject, string ToProject)
        {
            return GetTrans(record, From, To, FromProject, ToProject, 0);
        }

        public Task<ProjectTotals[]> ProjectCatType(ProjectTotals record, DateTime From, DateTime To, string FromProject, string ToProject)
        {
            return GetTrans(record, From, To, FromProject, ToProject, 1);
        }

        /// <summary>
        /// Limits the query to one project by using its number as both bounds. Both dates are
        /// DateTime.MinValue.
        /// </summary>
        public Task<ProjectTotals[]> ProjectCategory(ProjectTotals record, Torlatec.DataModel.Project Proj)
        {
            CheckCompany(Proj);
            return GetTrans(record, DateTime.MinValue, DateTime.MinValue, Proj._Number, Proj._Number, 0);
        }

        public Task<ProjectTotals[]> ProjectCatType(ProjectTotals record, Torlatec.DataModel.Project Proj)
        {
            CheckCompany(Proj);
            return GetTrans(record, DateTime.MinValue, DateTime.MinValue, Proj._Number, Proj._Number, 1);
        }

        public Task<ErrorCodes> ProjectBudgetCreate(int budgetMethod, DateTime fromDate, DateTime toDate, string budgetGroup, string employee, string project, string comment)
        {
            var cs = InitCall(default(Guid));
            return CallErrorCodeAsync(cs);
        }

        public Task<ErrorCodes> ProjectBudgetUpdatePrices(int budgetMethod, DateTime fromDate, DateTime toDate, string budgetGroup, string employee, string project, string comment)
        {
            var cs = InitCall(default(Guid));
            return CallErrorCodeAsync(cs);
        }
    }
}
