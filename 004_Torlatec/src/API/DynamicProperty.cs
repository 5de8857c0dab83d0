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
using System.IO;

namespace Torlatec.API
{
    public class DynamicsProperty
    {
        TableProperty[] props;
        Company Comp;

        public bool HasValues { get { return props != null && props.Length > 0; } }

        public async Task Load(QueryAPI api)
        {
            Comp = api.CompanyEntity;
            var task = api.Query<TableProperty>();
            props = await task;
        }

        public static List<TableProperty> GetProps(QueryAPI api, TorlatecBaseEntity rec)
        {
            var comp = api.CompanyEntity;
            if (comp == null)
                return null;
            if (comp.UserProps == null)
                comp.UserProps = new DynamicsProperty();
            if (comp.UserProps.props != null)
                return comp.UserProps.GetProps(rec);
            comp.UserProps.Load(api);
            return null;
        }

        public List<TableProperty> GetProps(TorlatecBaseEntity rec)
        {
            var arrPropers = this.props;
            if (arrPropers == null || arrPropers.Length == 0)
                return null;
            if (rec == null)
                return null;
            List<TableProperty> existingPropers = null;
            var tableId = rec.ClassId();
            if (tableId == 61)
                tableId = ((TableData)rec).GetClassIdSpecial();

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
                        if (prop.expr == null || prop.LastType != rec.GetType())
                        {
                            if (parser == null)
                            {
                                parser = new parser(null);
                                parser.SetExtern("rec", rec);
                                parser.SetExtern("company", Comp);
                            }
                            var expr = parser.parse(prop._Script, prop.ScriptType);
                            if (expr != null)
                            {
                                prop.expr = new Torlatec.API.Plugin.TorlatecCompileResult(expr);
                                prop.LastType = rec.GetType();
                            }
                            else
                            {
                                prop._Script = null;
                                continue;
                            }
                        }
                    }
                    else if (prop.expr == null)
                        csCompileNeeded = true;
                    if (existingPropers == null)
                        existingPropers = new List<TableProperty>();
                    existingPropers.Add(prop);
                }
            }
            if (csCompileNeeded)
                Task.Run(() => CompileProps(existingPropers, Comp, rec));
            return existingPropers;
        }

        private static void CompileProps(List<TableProperty> arr, Company Comp, TorlatecBaseEntity rec)
        {
            for (int i = 0; i < arr.Count; i++)
            {
                var prop = arr[i];
                if (prop.expr == null && prop._Script != null && prop._IsCSharp == true)
                {
                    var dynCompile = DynamicFunction.CreateClass(prop._Script, rec.GetType(), true);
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

#if !SILVERLIGHT
    public abstract class Decompress
    {
        static Decompress Manager;
        public abstract void DeCompressStream(global::System.IO.Stream outStream, global::System.IO.Stream inStream);

        public static bool Implemented { get { return Manager != null; } }
        protected Decompress()
        {
            Manager = this;
        }

        public static StreamingManagerReuse run(byte[] buf, int CompanyId)
        {
            var _inStreamInternal = StreamingManagerReuse.Create(CompanyId, 0, buf);
            var writeLen = buf.Length << 2; // we assume that array to be decompressed will not be more than 4 times more than inputbuffer
            var _destStreamInternal = StreamingManagerReuse.Create(CompanyId, writeLen, null);
            _destStreamInternal.SizeUnlimited = true;
            Manager.DeCompressStream(_destStreamInternal, _inStreamInternal);
            _inStreamInternal.Release();
            _destStreamInternal.SwapFromWriteToRead();
            return _destStreamInternal;
        }
    }
#endif
}
