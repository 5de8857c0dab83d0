/*
 * Sends budget operations to the server as remote calls. Each method opens a call stream with
 * InitCall and a fixed Guid, then writes its arguments in a fixed order. It uses the Streaming
 * helpers for dates, strings and short ids, and stream writes for booleans and numbers. The
 * project or task collection always goes last, and the method returns the ErrorCodes task from
 * CallErrorCode. The class keeps no state of its own beyond what BaseAPI holds, so calls do not
 * depend on each other's order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.API.Project
{
    /// <summary>
    /// Both constructors only hand their arguments to BaseAPI. The second lets a budget call reuse
    /// the session and company of an existing API object.
    /// </summary>
    public class BudgetAPI : BaseAPI
    {
        public BudgetAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }

        public BudgetAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Writes two small dates, four strings, the method as a short id, two more strings, two
        /// booleans and the projects. Reordering or dropping a write changes the stream layout for
        /// every field after it.
        /// </summary>
        public Task<ErrorCodes> CreateBudget(DateTime fromDate, DateTime toDate, string EmplNumber,
                        string payrollNumber, string prCategoryNumber, string budgetGroup, byte budgetMethod, string budgetName,
                        string workspace, bool deleteBudget, bool inclProjectTask, IEnumerable<Torlatec.DataModel.Project> projects)
        {
            var strm = InitCall(new Guid("4D6BFB85-F61B-4D75-85A4-2693DFDF06E7"));
            Torlatec.DataModel.Streaming.writeSmallDate(fromDate, strm);
            Torlatec.DataModel.Streaming.writeSmallDate(toDate, strm);
            Torlatec.DataModel.Streaming.writeString(EmplNumber, strm);
            Torlatec.DataModel.Streaming.writeString(payrollNumber, strm);
            Torlatec.DataModel.Streaming.writeString(prCategoryNumber, strm);
            Torlatec.DataModel.Streaming.writeString(budgetGroup, strm);
            // The byte method value is widened to short because writeShortId is given a short
            // here. For example, method 3 is written as short 3.
            Torlatec.DataModel.Streaming.writeShortId((short)budgetMethod, strm);
            Torlatec.DataModel.Streaming.writeString(budgetName, strm);
            Torlatec.DataModel.Streaming.writeString(workspace, strm);
            // Booleans are written straight through the stream rather than a Streaming helper, and
            // come after all strings.
            strm.write(deleteBudget);
            strm.write(inclProjectTask);
            strm.ToStream(projects);
            return CallErrorCode(strm);
        }

        /// <summary>
        /// Has no date range. The principle byte goes to writeShortId through implicit widening,
        /// and the hours are written as a double before the projects.
        /// </summary>
        public Task<ErrorCodes> CreateBudgetTask(string EmplNumber,
                       string payrollNumber, string budgetGroup, string workspace, bool deleteBudget, byte budgetTaskPrincip, double taskHours, IEnumerable<Torlatec.DataModel.Project> projects)
        {
            var strm = InitCall(new Guid("F791DE7C-E408-4DCC-8245-3B59AC08B6B1"));
            Torlatec.DataModel.Streaming.writeString(EmplNumber, strm);
            Torlatec.DataModel.Streaming.writeString(payrollNumber, strm);
            Torlatec.DataModel.Streaming.writeString(budgetGroup, strm);
            Torlatec.DataModel.Streaming.writeString(workspace, strm);
            strm.write(deleteBudget);
            Torlatec.DataModel.Streaming.writeShortId(budgetTaskPrincip, strm);
            strm.write(taskHours);
            strm.ToStream(projects);
            return CallErrorCode(strm);
        }

        /// <summary>
        /// The smallest call: only the budget group is written, with no collection after it.
        /// </summary>
        public Task<ErrorCodes> CreateAnchorBudget(string budgetGroup)
        {
            var strm = InitCall(new Guid("B10E64AC-EE27-4B83-919D-5BE4C5E67004"));
            Torlatec.DataModel.Streaming.writeString(budgetGroup, strm);
            return CallErrorCode(strm);
        }


        /// <summary>
        /// Uses the same layout as CreateBudget but leaves out the method, budget name and delete
        /// flag. Dates, the five strings and inclProjectTask stay in the same relative order.
        /// </summary>
        public Task<ErrorCodes> UpdatePrices(DateTime fromDate, DateTime toDate,
                    string EmplNumber, string payrollNumber, string prCategoryNumber, string budgetGroup, string workspace,
                    bool inclProjectTask, IEnumerable<Torlatec.DataModel.Project> projects)
        {
            var strm = InitCall(new Guid("3C3B0A07-2B05-4298-A205-D88FF048F57F"));
            Torlatec.DataModel.Streaming.writeSmallDate(fromDate, strm);
            Torlatec.DataModel.Streaming.writeSmallDate(toDate, strm);
            Torlatec.DataModel.Streaming.writeString(EmplNumber, strm);
            Torlatec.DataModel.Streaming.writeString(payrollNumber, strm);
            Torlatec.DataModel.Streaming.writeString(prCategoryNumber, strm);
            Torlatec.DataModel.Streaming.writeString(budgetGroup, strm);
            Torlatec.DataModel.Streaming.writeString(workspace, strm);
            strm.write(inclProjectTask);
            strm.ToStream(projects);
            return CallErrorCode(strm);
        }

        /// <summary>
        /// Both CreateTaskFromTask overloads use the same Guid. The first byte written tells them
        /// apart: 1 means a target project, start date and year flag followed by project tasks.
        /// </summary>
        public Task<ErrorCodes> CreateTaskFromTask(string fromWorkspace, string toWorkspace,
            string toProject, DateTime startDate, bool addOneYear, IEnumerable<Torlatec.DataModel.ProjectTask> projectTasks)
        {
            var strm = InitCall(new Guid("8097B19D-9B01-4919-8817-020D63151F40"));
            strm.writeByte(1); // type 1
            Torlatec.DataModel.Streaming.writeString(fromWorkspace, strm);
            Torlatec.DataModel.Streaming.writeString(toWorkspace, strm);
            Torlatec.DataModel.Streaming.writeString(toProject, strm);
            Torlatec.DataModel.Streaming.writeSmallDate(startDate, strm);
            strm.write(addOneYear);
            strm.ToStream(projectTasks);
            return CallErrorCode(strm);
        }

        /// <summary>
        /// Variant 2 writes a project template name in place of the target project and dates, and
        /// streams projects instead of project tasks.
        /// </summary>
        public Task<ErrorCodes> CreateTaskFromTask(string fromWorkspace, string toWorkspace,
    string projectTemplate, IEnumerable<Torlatec.DataModel.Project> projects)
        {
            var strm = InitCall(new Guid("8097B19D-9B01-4919-8817-020D63151F40"));
            strm.writeByte(2); // type 2
            Torlatec.DataModel.Streaming.writeString(fromWorkspace, strm);
            Torlatec.DataModel.Streaming.writeString(toWorkspace, strm);
            Torlatec.DataModel.Streaming.writeString(projectTemplate, strm);
            strm.ToStream(projects);
            return CallErrorCode(strm);
        }
    }
}
