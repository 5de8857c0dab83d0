/*
 * Fills in sales and cost prices on project journal lines, time-sheet lines and budget lines from
 * employee, payroll category, project and per-employee rate data. The constructors start
 * LoadBaseData, which fetches four SQL caches and the "Default" payroll category. Every public
 * pricing call first awaits LoadingTask if it is still running. Employee rates are loaded lazily
 * by LoadEmpRates and held in employeeRates until an employee switch clears them. PriceMatrix
 * picks the best rate row for a date, project and category. Journal and budget lines take their
 * employee from the line itself, while time-sheet lines use the employee already set on the
 * object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.API.Project
{
    public class FindPricesEmpl
    {
        const string DEFAULTPAYROLL = "Default";

        /// <summary>
        /// Current employee whose rates are held in employeeRates. The journal and budget pricing
        /// calls overwrite it from each line.
        /// </summary>
        Employee employee;
        /// <summary>
        /// Null means the rates for the current employee are not loaded yet, and LoadEmpRates uses
        /// that to decide whether to load.
        /// </summary>
        EmpPayrollCategoryEmployee[] employeeRates;
        QueryAPI api;
        SQLCache projectCache, payrollCategoryCache, employeeCache, projectGrpCache;
        EmpPayrollCategory defaultPayrollCategory;

        /// <summary>
        /// Holds the pending cache load or rate load, or null once LoadBaseData finishes. Callers
        /// await it only when it is non-null and not completed.
        /// </summary>
        Task LoadingTask;

        public FindPricesEmpl(Employee employee, QueryAPI api)
        {
            this.employee = employee;
            this.api = api;
            LoadingTask = LoadBaseData(api);
        }

        public FindPricesEmpl(QueryAPI api)
        {
            this.api = api;
            LoadingTask = LoadBaseData(api);
        }

        public Task EmployeeChanged(Employee employee, bool updateCache = false)
        {
            this.employee = employee;
            // Clearing EmpPrices makes LoadEmpRates fetch the rates from the server again instead
            // of reusing the copy on the employee.
            if (updateCache)
                this.employee.EmpPrices = null;

            return LoadingTask = LoadBaseData(api);
        }

        public Task UpdateCache(Employee employee)
        {
            this.employee = employee;
            this.employee.EmpPrices = null;
            return LoadingTask = LoadBaseData(api);
        }

        /// <summary>
        /// Resets employeeRates first so that the next LoadEmpRates loads the rates for the new
        /// employee. Each cache is taken from the company if present, otherwise loaded. If all four
        /// are present it finishes synchronously, nulls LoadingTask, and the caller then stores the
        /// completed task.
        /// </summary>
        async Task LoadBaseData(QueryAPI api)
        {
            var Comp = api.CompanyEntity;
            employeeRates = null;

            this.payrollCategoryCache = Comp.GetCache(typeof(EmpPayrollCategory)) ?? await api.LoadCache(typeof(EmpPayrollCategory)).ConfigureAwait(false);
            this.projectCache = Comp.GetCache(typeof(Torlatec.DataModel.Project)) ?? await api.LoadCache(typeof(Torlatec.DataModel.Project)).ConfigureAwait(false);
            this.employeeCache = Comp.GetCache(typeof(Employee)) ?? await api.LoadCache(typeof(Employee)).ConfigureAwait(false);
            this.projectGrpCache = Comp.GetCache(typeof(ProjectGroup)) ?? await api.LoadCache(typeof(ProjectGroup)).ConfigureAwait(false);
            // The default category is looked up by its fixed key. It stays null if no such
            // category exists, which turns off the default fallback in all pricing paths.
            defaultPayrollCategory = (EmpPayrollCategory)payrollCategoryCache.Get(DEFAULTPAYROLL);

            LoadingTask = null;
        }

        public async Task LoadEmpRates()
        {
            // Loads nothing without an employee and never reloads rates already held, so callers
            // must clear employeeRates to force a refresh.
            if (employee == null || employeeRates != null)
                return;

            var ptask = LoadingTask;
            if (ptask != null && !ptask.IsCompleted) await ptask;

            if (employee.EmpPrices == null)
            {
                var task = employee.LoadPrices(api);
                // The rate load is published as LoadingTask so that concurrent pricing calls wait
                // for it too.
                LoadingTask = task;
                var rates = await task;
                employeeRates = (EmpPayrollCategoryEmployeeClient[])(object)rates;
            }
            else
                employeeRates = (EmpPayrollCategoryEmployeeClient[])(object)employee.EmpPrices;
        }

        public async Task GetEmployeePrice(ProjectJournalLineClient jourLine)
        {
            var ptask = LoadingTask;
            if (ptask != null && !ptask.IsCompleted) await ptask;

            // Lines that already carry an item are left untouched.
            if ((jourLine._Item != null))
                return; // we dont need to find price on a line with Item

            double SalesPrice = 0;
            double CostPrice = 0;

            // Rates are dropped because the employee is re-read from the line. LoadEmpRates then
            // loads rates for that employee, or reuses its EmpPrices if they are already set.
            employeeRates = null;

            employee = (Employee)employeeCache.Get(jourLine._Employee);
            if (employee != null)
            {
                SalesPrice = employee._SalesPrice;
                CostPrice = employee._CostPrice;
            }

            // Order of precedence: employee prices first, then non-zero payroll category prices,
            // then non-zero matched rate prices, and last a non-zero project sales price. For
            // example, employee sales 500 and category sales 600 with no rate and no project price
            // give 600.
            var payrollCat = (EmpPayrollCategory)payrollCategoryCache.Get(jourLine._PayrollCategory);
            if (payrollCat != null)
            {
                if (payrollCat._SalesPrice != 0)
                    SalesPrice = payrollCat._SalesPrice;
                if (payrollCat._Rate != 0)
                    CostPrice = payrollCat._Rate;
            }

            var proj = (Torlatec.DataModel.Project)projectCache.Get(jourLine._Project);

            if (employee != null)
            {
                await LoadEmpRates();

                if (employeeRates != null && payrollCat != null)
                {
                    bool isMileage = payrollCat._InternalType == InternalType.Mileage;

                    EmpPayrollCategoryEmployee r = PriceMatrix(employeeRates, jourLine._Date, proj, jourLine._PayrollCategory);

                    // If the match is generic (no project and no DC account), a more specific rate
                    // under the default category is searched for and replaces it when found. If
                    // nothing matched at all, a default-category rate is used. Mileage categories
                    // skip both steps.
                    if (defaultPayrollCategory != null)
                    {
                        if (r != null && r._Project == null && r._DCAccount == null && !isMileage)
                            r = PriceMatrix(employeeRates, jourLine._Date, proj, defaultPayrollCategory.KeyStr, true) ?? r;
                        else if (r == null && !isMileage)
                            r = PriceMatrix(employeeRates, jourLine._Date, proj, defaultPayrollCategory.KeyStr);
                    }

                    if (r != null)
                    {
                        if (r._SalesPrice != 0)
                            SalesPrice = r._SalesPrice;
                        if (r._CostPrice != 0)
                            CostPrice = r._CostPrice;
                        // Dimensions and item from the rate overwrite the line only where the rate
                        // sets them.
                        if (r._Dim1 != null)
                            jourLine.Dimension1 = r._Dim1;
                        if (r._Dim2 != null)
                            jourLine.Dimension2 = r._Dim2;
                        if (r._Dim3 != null)
                            jourLine.Dimension3 = r._Dim3;
                        if (r._Dim4 != null)
                            jourLine.Dimension4 = r._Dim4;
                        if (r._Dim5 != null)
                            jourLine.Dimension5 = r._Dim5;
                        if (r._Item != null)
                            jourLine._Item = r._Item;
                    }
                }
            }

            if (proj != null && proj._SalesPrice != 0)
                SalesPrice = proj._SalesPrice;

            // A price that is still zero leaves the line's existing value unchanged.
            if (SalesPrice != 0)
                jourLine.SalesPrice = SalesPrice;
            if (CostPrice != 0)
                jourLine.CostPrice = CostPrice;
        }

        /// <summary>
        /// Uses the employee already set on this object, not the employee on each line, and prices
        /// nothing if no rates could be loaded.
        /// </summary>
        public async Task GetEmployeePrice(IEnumerable<TMJournalLineClient> tmLines)
        {
            var ptask = LoadingTask;
            if (ptask != null && !ptask.IsCompleted) await ptask;

            if (employee == null)
                return;

            await LoadEmpRates();

            if (employeeRates != null)
            {
                foreach (TMJournalLineClient tmLine in tmLines)
                    TMJournalPrice(tmLine);
            }
        }

        public async Task GetEmployeePrice(TMJournalLineClient tmLine)
        {
            var ptask = LoadingTask;
            if (ptask != null && !ptask.IsCompleted) await ptask;

            if (employee == null)
                return;

            await LoadEmpRates();

            if (employeeRates != null)
                TMJournalPrice(tmLine);
        }

        /// <summary>
        /// Prices each of the seven day columns that has hours, using the line date plus the day
        /// offset as the rate date. Precedence here runs from a non-zero rate price, to the payroll
        /// category, to the employee unless the category is mileage. A non-zero project sales price
        /// overrides all of them.
        /// </summary>
        void TMJournalPrice(TMJournalLineClient line)
        {
            var proj = (Torlatec.DataModel.Project)projectCache.Get(line._Project);

            var payrollCat = (EmpPayrollCategory)payrollCategoryCache.Get(line._PayrollCategory);
            // A line without a payroll category counts as not mileage, because the
            // null-conditional comparison is false.
            bool isMileage = payrollCat?._InternalType == InternalType.Mileage;

            for (int i = 1; i <= 7; i++)
            {
                if (line.GetHoursDayN(i) != 0)
                {
                    double salesPrice = 0;
                    double costPrice = 0;
                    var r = PriceMatrix(employeeRates, line._Date, proj, line._PayrollCategory, false, i);
                    if (defaultPayrollCategory != null)
                    {
                        if (r != null && r._Project == null && r._DCAccount == null && !isMileage)
                            r = PriceMatrix(employeeRates, line._Date, proj, defaultPayrollCategory.KeyStr, true, i) ?? r;
                        else if (r == null && !isMileage)
                            r = PriceMatrix(employeeRates, line._Date, proj, defaultPayrollCategory.KeyStr, false, i);
                    }

                    if (r != null)
                    {
                        salesPrice = r._SalesPrice;
                        costPrice = r._CostPrice;
                    }
                    if (payrollCat != null)
                    {
                        salesPrice = (salesPrice == 0) ? payrollCat._SalesPrice : salesPrice;
                        costPrice = (costPrice == 0) ? payrollCat._Rate : costPrice;
                    }
                    if (!isMileage)
                    {
                        salesPrice = (salesPrice == 0) ? employee._SalesPrice : salesPrice;
                        costPrice = (costPrice == 0) ? employee._CostPrice : costPrice;
                    }

                    if (proj != null && proj._SalesPrice != 0)
                        salesPrice = proj._SalesPrice;

                    SetPricesDayN(line, i, salesPrice, costPrice);
                }
            }
        }

        /// <summary>
        /// Follows the same precedence as the journal-line overload but copies no dimensions or
        /// item. Budget lines are priced even when an item is set.
        /// </summary>
        public async Task GetEmployeePrice(ProjectBudgetLineClient budgetLine)
        {
            var ptask = LoadingTask;
            if (ptask != null && !ptask.IsCompleted) await ptask;

            double SalesPrice = 0;
            double CostPrice = 0;

            employeeRates = null;

            employee = (Employee)employeeCache.Get(budgetLine._Employee);
            if (employee != null)
            {
                SalesPrice = employee._SalesPrice;
                CostPrice = employee._CostPrice;
            }

            var payrollCat = (EmpPayrollCategory)payrollCategoryCache.Get(budgetLine._PayrollCategory);
            if (payrollCat != null)
            {
                if (payrollCat._SalesPrice != 0)
                    SalesPrice = payrollCat._SalesPrice;
                if (payrollCat._Rate != 0)
                    CostPrice = payrollCat._Rate;
            }

            var proj = (Torlatec.DataModel.Project)projectCache.Get(budgetLine._Project);

            if (employee != null)
            {
                await LoadEmpRates();

                if (employeeRates != null && payrollCat != null)
                {
                    bool isMileage = payrollCat._InternalType == InternalType.Mileage;

                    var r = PriceMatrix(employeeRates, budgetLine._Date, proj, budgetLine._PayrollCategory);

                    if (defaultPayrollCategory != null)
                    {
                        if (r != null && r._Project == null && r._DCAccount == null && !isMileage)
                            r = PriceMatrix(employeeRates, budgetLine._Date, proj, defaultPayrollCategory.KeyStr, true) ?? r;
                        else if (r == null && !isMileage)
                            r = PriceMatrix(employeeRates, budgetLine._Date, proj, defaultPayrollCategory.KeyStr);
                    }

                    if (r != null)
                    {
                        if (r._SalesPrice != 0)
                            SalesPrice = r._SalesPrice;
                        if (r._CostPrice != 0)
                            CostPrice = r._CostPrice;
                    }
                }
            }

            if (proj != null && proj._SalesPrice != 0)
                SalesPrice = proj._SalesPrice;

            if (SalesPrice != 0)
                budgetLine.SalesPrice = SalesPrice;
            if (CostPrice != 0)
                budgetLine.CostPrice = CostPrice;
        }

        void SetPricesDayN(TMJournalLineClient line, int day, double salesPrice, double costPrice)
        {
            // Lines that are not invoiceable get sales price 0, while the cost price is still set.
            salesPrice = line._Invoiceable ? salesPrice : 0;

            switch (day)
            {
                case 1:
                    line.SalesPriceDay1 = salesPrice;
                    line.CostPriceDay1 = costPrice;
                    break;
                case 2:
                    line.SalesPriceDay2 = salesPrice;
                    line.CostPriceDay2 = costPrice;
                    break;
                case 3:
                    line.SalesPriceDay3 = salesPrice;
                    line.CostPriceDay3 = costPrice;
                    break;
                case 4:
                    line.SalesPriceDay4 = salesPrice;
                    line.CostPriceDay4 = costPrice;
                    break;
                case 5:
                    line.SalesPriceDay5 = salesPrice;
                    line.CostPriceDay5 = costPrice;
                    break;
                case 6:
                    line.SalesPriceDay6 = salesPrice;
                    line.CostPriceDay6 = costPrice;
                    break;
                case 7:
                    line.SalesPriceDay7 = salesPrice;
                    line.CostPriceDay7 = costPrice;
                    break;
                // Day numbers outside 1 to 7 change nothing.
                default:
                    return;
            }
        }

        /// <summary>
        /// Returns the first valid rate for the category that names the project. Otherwise it
        /// returns the first rate whose DC account matches the project's, or failing that the first
        /// generic rate. With continueSearch set, generic rates are never accepted. For example, a
        /// generic rate followed by a DC rate for the project's account yields the DC rate.
        /// </summary>
        EmpPayrollCategoryEmployee PriceMatrix(EmpPayrollCategoryEmployee[] empRates, DateTime date,
            Torlatec.DataModel.Project project, string payrollCat, bool continueSearch = false, int dayIdx = 1)
        {
            if (payrollCat == null)
                return null;

            string projectNr = project != null ? project._Number : null;
            string projectDCAcc = project != null ? project._DCAccount : null;
            EmpPayrollCategoryEmployee result = null;
            // dayIdx 1 keeps the date, and dayIdx 3 uses the date plus two days, matching the
            // time-sheet day columns.
            var dateIdx = date.AddDays(dayIdx - 1);

            foreach (var rate in empRates)
            {
                if (!ValidDate(rate, dateIdx))
                    continue;

                if (rate._PayrollCategory != payrollCat)
                    continue;

                // When the project is null, projectNr is null too, so the first valid rate without
                // a project is returned here before the DC account checks run, unless continueSearch
                // rules out a generic rate.
                if (rate._Project == projectNr && (rate._Project != null || rate._DCAccount != null || !continueSearch))
                    return rate;

                // Rates tied to some other project never qualify as DC-account or generic matches.
                if (rate._Project != null)
                    continue;

                // A DC-account match replaces a generic result, but it never replaces an earlier
                // DC-account match, so the first one found wins.
                if (rate._DCAccount == projectDCAcc && (rate._DCAccount != null || !continueSearch))
                    result = (result == null || result._DCAccount == null) ? rate : result;
                else if (rate._DCAccount == null && result == null && !continueSearch)
                    result = rate;
            }

            return result;
        }

        /// <summary>
        /// A MinValue bound is treated as open. Both bounds are inclusive, so a date equal to
        /// ValidTo still counts as valid.
        /// </summary>
        static bool ValidDate(EmpPayrollCategoryEmployee s, DateTime date)
        {
            if ((s._ValidFrom != DateTime.MinValue && date < s._ValidFrom) || (s._ValidTo != DateTime.MinValue && date > s._ValidTo))
                return false;

            return true;
        }
    }
}
