using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Inventory;
using Torlatec.API.Project;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
#if !SILVERLIGHT
using System.ServiceModel.Activation;
#endif

namespace Torlatec.API.Plugin
{
    /// <summary>
    /// Abstract base class for dynamically compiled methods.
    /// </summary>
    public abstract class DynamicFunction
    {
        /// <summary>
        /// The CRUD API
        /// </summary>
        public CrudAPI Api;

        /// <summary>
        ///  The current company
        /// </summary>
        public Torlatec.ClientTools.DataModel.CompanyClient Company;

        public virtual void Manipulate(object _rec) { }
        public virtual object ReturnValue(object _rec) { return null; }

        static string BuildClass(string source, Type t, bool retValue)
        {
            var sb = StringBuilderReuse.Create();

            #region Build method source line
            sb.Append("using System;");
            sb.Append("using System.Text;");
            sb.Append("using System.Collections.Generic;");
            sb.Append("using Torlatec.Common;");
            sb.Append("using Torlatec.DataModel;");
            sb.Append("using Torlatec.API.System;");

            sb.Append("public class ManipulateClass : Torlatec.API.Plugin.DynamicFunction");
            sb.Append(" {  object member; ");
            sb.Append(string.Format(" public override {0}(object _rec)", retValue ? "object ReturnValue" : "void Manipulate"));
            sb.Append(" {");

            var Name = t.FullName;
            if (Name.EndsWith("User"))
            {
                if (t.IsSubclassOf(typeof(TableData)))
                {
                    if (t.IsSubclassOf(typeof(TableDataWithKey)))
                        t = typeof(TableDataWithKey);
                    else
                        t = typeof(TableData);
                    Name = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(TableTrans)))
                    Name = t.FullName;
                else
                    Name = Name.Remove(Name.Length - 4, 4);
            }
            sb.Append(string.Format(" var rec = ({0})_rec;", Name));
            sb.AppendLine();
            if (retValue)
            {
                if (!source.Contains("return "))
                    sb.Append("return ");
            }
            sb.Append(source);
            if (source.Length > 0 && source[source.Length - 1] != ';')
                sb.Append(';');
            sb.AppendLine(" }");
            sb.Append('}');
            #endregion

            return sb.ToStringAndRelease();
        }

        public static DynamicFunction CreateClass(string source, Type recordType, bool retValue, string TorlatecAPIDirectoryPath = null)
        {
            CompilerResults results = null;
            for (; recordType != null && recordType != typeof(object); recordType = recordType.BaseType)
            {
                var buildSource = BuildClass(source, recordType, retValue);
                results = EventTriggerCompile.compile(buildSource, TorlatecAPIDirectoryPath);
                if (!results.Errors.HasErrors)
                {
                    var compiled = results.CompiledAssembly;
                    return compiled != null ? EventTriggerCompile.CreateObject(compiled, typeof(DynamicFunction)) as DynamicFunction : null;
                }
            }
            return null;
        }

        public static CompileResult TestCompile(string source, Type recordType, bool retValue, string TorlatecAPIDirectoryPath = null)
        {
            var buildSource = BuildClass(source, recordType, retValue);
            var results = EventTriggerCompile.compile(buildSource, TorlatecAPIDirectoryPath);
            var err = EventTriggerCompile.CheckError(results, typeof(DynamicFunction));
            if (err != null && err.Line > 0)
                err.Line--;
            return err;
        }
    }

    public class TorlatecCompileResult 
    {
        public readonly Script.expressionStart expr;
        public readonly DynamicFunction method;

        public TorlatecCompileResult(Script.expressionStart expr) 
        { 
            this.expr=expr;
        }

        public TorlatecCompileResult(DynamicFunction method) 
        { 
            this.method = method;
        }

        public void SetCompany(Company comp) 
        { 
            if (method != null) 
                method.Company = (comp as Torlatec.ClientTools.DataModel.CompanyClient); 
        }

        public void SetCompany(CrudAPI api) 
        { 
            if (method != null) 
            { 
                method.Company = (api.CompanyEntity as Torlatec.ClientTools.DataModel.CompanyClient); 
                method.Api = api; 
            }
        }

        public void Evaluate(TorlatecBaseEntity record, CrudAPI api)
        {
            if (expr != null)
            {
                expr.SetExtern("rec", record);
                expr.Evaluate();
                return;
            }
            if (method != null)
            {
                method.Api = api;
                method.Manipulate(record);
            }
        }

    }
    public class TorlatecScript
    {
        public readonly Script.parser px;
        public readonly bool UseCSharp;
        public Type RecordType;
        public bool ReturnValue;

        public TorlatecScript(bool UseCSharp)
        {
            this.UseCSharp = UseCSharp;
            if (!UseCSharp)
                px = new Script.parser(null);
        }

        public TorlatecCompileResult parse(string script, Script.ValueType returnType)
        {
            if (px == null)
            {
                var rs = DynamicFunction.CreateClass(script, RecordType, ReturnValue);
                if (rs != null)
                    return new TorlatecCompileResult(rs);
                return null;
            }

            var result = px.parse(script, returnType);
            return result!=null ? new TorlatecCompileResult(result) : null;
        }
    }

    public abstract class PageEventsBase
    {
        public CrudAPI api;
        public TorlatecBaseEntity master;
        public object page;
        protected string _LastError;
        public PageEventsBase() { }

        public string GetLastError { get { var save = _LastError; _LastError = null; return save; } }

        /*  passes in the page and the api in use to the dynamic class
            also passes in the record in cae it is a sub tab */
        public void Initialize(object page, CrudAPI api, TorlatecBaseEntity master)
        {
            this.page = page;
            this.api = api;
            this.master = master;
            Init(page, api, master);
        }

        /* Called when the page is initialized. The default implementation stores the parameters into
         * fields, and other classes should override this method to replace this policy, with calling
         * base if they wish to use the default policy as well. */
        public virtual void Init(object page, CrudAPI api, TorlatecBaseEntity master)
        {
            this.page = page;
            this.api = api;
            this.master = master;
        }

        public virtual void OnPageLayoutLoaded() { }

        public object GetFormControl(string name)
        {
            if (page == null)
                return null;
            var m = page?.GetType().GetMethod("GetFormControl");
            var ctrl = m?.Invoke(page, new object[] { name });
            return ctrl;
        }

        public virtual ErrorCodes Validate(TorlatecBaseEntity record) { return ErrorCodes.Succeeded; }
        public virtual ErrorCodes OnInsert(TorlatecBaseEntity record) { return ErrorCodes.Succeeded; }
        public virtual ErrorCodes OnUpdate(TorlatecBaseEntity record, TorlatecBaseEntity original) { return ErrorCodes.Succeeded; }
        public virtual ErrorCodes OnDelete(TorlatecBaseEntity record) { return ErrorCodes.Succeeded; }

        public virtual void SelectedRowChanged(SelectedItemChangedArgs e) { }
        public virtual void Record_PropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public virtual void Api_OnCall(BaseAPI sender, Guid method, Task task, object[] args) { }
        public virtual Task<object> GetOnCallResult(Guid method, Task<object> task, object[] args) { return null; }
        [Obsolete("Use OnMenuItemClicked function instead. It will be removed in future versions")]
        public virtual bool OnMenuClickedClicked(string ActionType) { return true; }
        public virtual bool OnMenuItemClicked(string ActionType, object sender) { return true; }
        public virtual bool OnMenuItemClicked(string ActionType, object sender, object arguments) { return true; }
        public virtual void PageClosing() { }

        public virtual string CheckMandatoryFields(TorlatecBaseEntity record) { return null; }
        public virtual void SetUserParm(string UserParm) { }
        public virtual IEnumerable<PropValuePair> SearchFilter(IEnumerable<PropValuePair> appliedFilters) { return appliedFilters; }

        #region Helper Methods
        public void Trace(string msg)
        {
            var m = page?.GetType().GetMethod("Trace");
            m?.Invoke(page, new object[] { msg });
        }

        public MessageBoxResult ShowMessageBox(string msg, string caption)
        {
            return MessageBox.Show(msg, caption, MessageBoxButton.OK);
        }
        #endregion
    }

    public class SelectedItemChangedArgs
    {
        public TorlatecBaseEntity NewItem { get; set; }
        public TorlatecBaseEntity OldItem { get; set; }
    }

    public class CompileResult
    {
        public int Col;
        public int Line;
        public string Error;
    }
}
