/*
 * Holds a company's table triggers and picks the ones that apply to a given record. The trigger
 * rows are loaded once through a query and kept on the company as UserTriggers. Script triggers
 * are parsed as boolean expressions with the record and company bound as externals. C# triggers
 * are compiled into Manipulate methods on a background task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.Crm;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Inventory;
using Torlatec.API.Project;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.API.Service;
using Torlatec.Common.User;
using Torlatec.API.Plugin;
using Torlatec.Script;

namespace Torlatec.API
{
    public class DynamicTriggers
    {
        /// <summary>
        /// Stays null until Load finishes; every other member reads it.
        /// </summary>
        TableTrigger[] props;
        Company Comp;

        public bool HasValues { get { return props != null && props.Length > 0; } }

        public async Task Load(QueryAPI api)
        {
            Comp = api.CompanyEntity;
            var task = api.Query<TableTrigger>();
            props = await task;
        }

        /// <summary>
        /// On the first call this creates the company's holder and starts Load without awaiting it,
        /// then returns null, so the call yields no triggers; calls made after the load completes
        /// get the filtered list.
        /// </summary>
        public static List<TableTrigger> GetProps(QueryAPI api, TorlatecBaseEntity rec)
        {
            var comp = api.CompanyEntity;
            if (comp == null)
                return null;
            if (comp.UserTriggers == null)
                comp.UserTriggers = new DynamicTriggers();
            if (comp.UserTriggers.props != null)
                return comp.UserTriggers.GetProps(rec);
            comp.UserTriggers.Load(api);
            return null;
        }

        public List<TableTrigger> GetProps(TorlatecBaseEntity rec)
        {
            var arrPropers = this.props;
            if (arrPropers == null || arrPropers.Length == 0)
                return null;
            if (rec == null)
                return null;
            List<TableTrigger> existingPropers = null;
            var tableId = rec.ClassId();
            // For class id 61, the record is cast to TableData and GetClassIdSpecial supplies the
            // id that is compared against TableId.
            if (tableId == 61)
                tableId = ((TableData)rec).GetClassIdSpecial();

    // Created at most once per call and only when a script needs parsing; rec and company are
    // bound at creation.
    parser parser = null;

            bool csCompileNeeded = false;
            for (int i = 0; i < arrPropers.Length; i++)
            {
                var prop = arrPropers[i];
                if (prop.TableId != tableId)
                    continue;
                if (prop._Script != null)
                {
                    if (prop._IsCSharp != true)
                    {
                        // A script is reparsed when it has no compiled expression yet or was last
                        // compiled for a different record type.
                        if (prop.expr == null || prop.LastType != rec.GetType())
                        {
                            if (parser == null)
                            {
                                parser = new parser(null);
                                parser.SetExtern("rec", rec);
                                parser.SetExtern("company", Comp);
                            }
                            var expr = parser.parse(prop._Script, Torlatec.Script.ValueType.Boolean, true);
                            if (expr != null)
                            {
                                prop.expr = new Torlatec.API.Plugin.TorlatecCompileResult(expr);
                                prop.LastType = rec.GetType();
                            }
                            else
                            {
                                // A script that fails to parse is cleared, so the trigger is
                                // skipped on this call and on every later call.
                                prop._Script = null;
                                continue;
                            }
                        }
                    }
                    else if (prop.expr == null)
                        csCompileNeeded = true;
                    // C# triggers still waiting for compilation are added too, so callers may get
                    // entries whose expr stays null until the background compile finishes.
                    if (existingPropers == null)
                        existingPropers = new List<TableTrigger>();
                    existingPropers.Add(prop);
                }
            }
            if (csCompileNeeded)
                Task.Run(() => CompileProps(existingPropers, Comp, rec));
            return existingPropers;
        }

        private static void CompileProps(List<TableTrigger> arr, Company Comp, TorlatecBaseEntity rec)
        {
            for (int i = 0; i < arr.Count; i++)
            {
                var prop = arr[i];
                if (prop.expr == null && prop._Script != null && prop._IsCSharp == true)
                {
                    // The false flag makes the generated class a void Manipulate method rather
                    // than one that returns a value.
                    var dynCompile = DynamicFunction.CreateClass(prop._Script, rec.GetType(), false);
                    if (dynCompile == null)
                        prop._Script = null;
                    else
                    {
                        dynCompile.Company = Comp as Torlatec.ClientTools.DataModel.CompanyClient;
                        prop.expr = new Torlatec.API.Plugin.TorlatecCompileResult(dynCompile);
                    }
                }
            }
        }
    }
}
