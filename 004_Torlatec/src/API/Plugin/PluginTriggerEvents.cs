/*
 * Compiles C# source text at run time into an in-memory assembly and creates an instance of the
 * first class in it that derives from PageEventsBase. CreatePageEvent looks in a static cache
 * keyed on the source before compiling, and stores only successful compilations there. TestCompile
 * compiles without the cache and reports the outcome through CompileResult: the error texts with a
 * position, a constructor exception, or a missing subclass. TestScripClass is a PageEventsBase
 * subclass whose overrides report success or do nothing, and PluginEventArgs carries a
 * PluginEvent.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.Common.Utility;

namespace Torlatec.API.Plugin
{
    public class EventTriggerCompile
    {
        /// <summary>
        /// Created lazily by checkCache, and updateCache adds entries only once it exists, so
        /// checkCache has to run first, as it does in CreatePageEvent.
        /// </summary>
        static global::System.Collections.Generic.Dictionary<long, Assembly> assemblyCache;
        private static Assembly checkCache(string source)
        {
            if (assemblyCache == null)
                assemblyCache = new global::System.Collections.Generic.Dictionary<long, Assembly>();

            // The length fills the high 32 bits and the sign-extended hash is added. For example,
            // length 5 and hash -1 give 21474836480 - 1 = 21474836479. Two sources with equal
            // length and hash code map to one entry.
            long key = ((long)source.Length << 32) + source.GetHashCode();
            lock (assemblyCache)
            {
                if (assemblyCache.TryGetValue(key, out Assembly asm))
                    return asm;
            }
            return null;
        }

        private static void updateCache(string source, Assembly asm)
        {
            long key = ((long)source.Length << 32) + source.GetHashCode();
            if (assemblyCache != null)
            {
                lock (assemblyCache)
                {
                    // An existing entry is removed first, so Add does not throw on a duplicate
                    // key.
                    if (assemblyCache.TryGetValue(key, out Assembly test))
                        assemblyCache.Remove(key);
                    assemblyCache.Add(key, asm);
                }
            }
        }

        /// <summary>
        /// Builds a library with no debug information, kept in memory. It can only reference
        /// assemblies already loaded into the AppDomain, so every type the source uses must be
        /// loaded before this call.
        /// </summary>
        internal static CompilerResults compile(string source, string TorlatecAPIDirectoryPath)
        {
            CompilerParameters options = new CompilerParameters();
            options.GenerateExecutable = false;
            options.IncludeDebugInformation = false;
            options.GenerateInMemory = true;
            var refAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in refAssemblies)
            {
                // Dynamic and in-memory assemblies have no file location and are skipped, through
                // the empty catch or the empty-location check.
                try
                {
                    if (!string.IsNullOrEmpty(asm.Location))
                        options.ReferencedAssemblies.Add(asm.Location);
                }
                catch { }
            }

            var csc = new Microsoft.CSharp.CSharpCodeProvider();
            var cr = csc.CompileAssemblyFromSource(options, source);
            return cr;
        }

        /// <summary>
        /// Walks the types in GetTypes order. A subclass whose constructor throws is passed over
        /// and the next one is tried. Returns null when no subclass can be built.
        /// </summary>
        internal static object CreateObject(Assembly asm, Type ClassType)
        {
            foreach (var tp in asm.GetTypes())
            {
                if (tp.IsClass && tp.IsSubclassOf(ClassType))
                {
                    try
                    {
                        return Activator.CreateInstance(tp);
                    }
                    catch { }
                }
            }
            return null;
        }

        /// <summary>
        /// A compile with errors leaves asm null, so the method returns null and caches nothing;
        /// the same source is compiled again on every later call.
        /// </summary>
        public static PageEventsBase CreatePageEvent(string source, string TorlatecAPIDirectoryPath)
        {
            if (source == null)
                return null;
            var asm = checkCache(source);
            if (asm == null)
            {
                var cr = compile(source, TorlatecAPIDirectoryPath);
                if (!cr.Errors.HasErrors)
                {
                    asm = cr.CompiledAssembly;
                    updateCache(source, asm);
                }
            }

            if (asm != null)
                return CreateObject(asm, typeof(PageEventsBase)) as PageEventsBase;

            return null;
        }

        /// <summary>
        /// Returns null when the source compiles and a PageEventsBase subclass can be constructed.
        /// </summary>
        public static CompileResult TestCompile(string source, string TorlatecAPIDirectoryPath)
        {
            var cr = compile(source, TorlatecAPIDirectoryPath);
            var err = CheckError(cr, typeof(PageEventsBase));
            return err;
        }

        /// <summary>
        /// Line and Col come from the first error whose line is not zero, because a zero line
        /// leaves the check open for the next error. Each error text goes on its own line of Error.
        /// </summary>
        internal static CompileResult CheckError(CompilerResults cr, Type ClassType)
        {
            if (cr.Errors.HasErrors)
            {
                CompileResult re = new CompileResult();
                var msg = StringBuilderReuse.Create();
                foreach (CompilerError e in cr.Errors)
                {
                    if (re.Line == 0)
                    {
                        re.Line = e.Line;
                        re.Col = e.Column;
                    }
                    msg.AppendLine(e.ErrorText);
                }
                re.Error = msg.ToStringAndRelease();
                return re;
            }
            foreach (var tp in cr.CompiledAssembly.GetTypes())
            {
                if (tp.IsClass && tp.IsSubclassOf(ClassType))
                {
                    try
                    {
                        var new_object = Activator.CreateInstance(tp);
                        if (new_object != null)
                            return null;
                    }
                    catch (Exception ex)
                    {
                        return new CompileResult() { Error = ex.ToString() };
                    }
                }
            }
            return new CompileResult() { Error = string.Format("Class is not inhereted from {0}", ClassType.Name) };
        }

        /// <summary>
        /// The fragments are appended with no separators, so the whole sample class ends up on a
        /// single line. The result of TestCompile is written to the console.
        /// </summary>
        public static void test()
        {
            StringBuilderReuse sb = StringBuilderReuse.Create();
            sb.Append("using System;");
            sb.Append("using System.Text;");
            sb.Append("using System.Collections.Generic;");
            sb.Append("using Torlatec.DataModel;");
            sb.Append("using Torlatec.API.Service;");
            sb.Append("using Torlatec.API.System;");
            sb.Append("using Torlatec.Common;");
            sb.Append("using System.ComponentModel;");
            sb.Append("using Torlatec.API.Plugin;");
            sb.Append(" public class PageEventsInvItem : PageEventsBase");
            sb.Append(" {");
            sb.Append(" public PageEventsInvItem() : base()");
            sb.Append(" {");
            sb.Append(" }");
            sb.Append(" public override string CheckMandatoryFields(TorlatecBaseEntity record)");
            sb.Append(" {");
            sb.Append("     var item = (InvItem)record;");
            sb.Append("     if (item._SalesPrice3 == 0d)");
            sb.Append("     return \"SalesPrice3\";");
            sb.Append(" return null;");

            sb.Append(" }");
            sb.Append(" }");

            Console.WriteLine(EventTriggerCompile.TestCompile(sb.ToStringAndRelease(), @"..\.."));
        }
    }

    public class TestScripClass : PageEventsBase
    {
        public TestScripClass()
        {

        }

        public override void Init(object page, CrudAPI api, TorlatecBaseEntity master)
        {
            base.Init(page, api, master);
        }

        public override ErrorCodes Validate(TorlatecBaseEntity record)
        {
            return ErrorCodes.Succeeded;
        }

        public override ErrorCodes OnInsert(TorlatecBaseEntity record)
        {
            return ErrorCodes.Succeeded;
        }

        public override ErrorCodes OnUpdate(TorlatecBaseEntity record, TorlatecBaseEntity original)
        {
            return ErrorCodes.Succeeded;
        }

        public override ErrorCodes OnDelete(TorlatecBaseEntity record)
        {
            return ErrorCodes.Succeeded;
        }

        public override void Record_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        public override bool OnMenuItemClicked(string ActionType, object sender)
        {
            return true;
        }

        public override void PageClosing()
        {
        }

        public override string CheckMandatoryFields(TorlatecBaseEntity record)
        {
            return null;
        }
    }

    public class PluginEventArgs : EventArgs
    {
        public PluginEvent EventType { get; set; }
    }
}
