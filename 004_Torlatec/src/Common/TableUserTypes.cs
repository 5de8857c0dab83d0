using System;
using System.Reflection;
using System.Reflection.Emit;
using Torlatec.DataModel;

namespace Torlatec.Common
{
    /// <summary>
    /// Builds, at run time, the classes that show the user defined fields of a company as
    /// properties: a class derived from the table's class with one property per field, which reads
    /// and writes the value at the field's index.
    /// </summary>
    public static class TableUserTypes
    {
        static ModuleBuilder module;
        static int typeNo;
        static readonly object lockObj = new object();

        /// <summary>
        /// The class with the user fields of ClientTable, or null when the table has none.
        /// BaseType is an instance of ClientTable.
        /// </summary>
        public static Type GetTableWithUserFields(Company Comp, Type ClientTable, out TorlatecBaseEntity BaseType, string NameLabel)
        {
            BaseType = Activator.CreateInstance(ClientTable) as TorlatecBaseEntity;
            var rec = BaseType as ITableFieldData;
            if (rec == null || ClientTable.IsSealed)
                return null;
            return Build(ClientTable, null, Comp.GetUserField(rec.UserFieldTableId()));
        }

        /// <summary>
        /// The class of a user table, derived from the table class its header names.
        /// </summary>
        public static Type GetUserTable(Company Comp, TableHeader tbl, string NameLabel)
        {
            var baseType = tbl.BaseTable;
            var fields = Comp.GetUserField(BaseUserTable.GetClassIdSpecial(tbl.RowId));
            return Build(baseType, baseType.GetConstructor(new[] { typeof(int) }) != null ? (int?)tbl.RowId : null, fields) ?? baseType;
        }

        static Type Build(Type baseType, int? TableId, TableField[] fields)
        {
            if (fields == null || fields.Length == 0)
                return null;
            lock (lockObj)
            {
                if (module == null)
                    module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Torlatec.UserTypes"), AssemblyBuilderAccess.Run).DefineDynamicModule("Torlatec.UserTypes");
                var tb = module.DefineType(baseType.Name + "_U" + (++typeNo), TypeAttributes.Public | TypeAttributes.Class, baseType);

                var ctor = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes);
                var il = ctor.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                if (TableId.HasValue)
                {
                    il.Emit(OpCodes.Ldc_I4, TableId.Value);
                    il.Emit(OpCodes.Call, baseType.GetConstructor(new[] { typeof(int) }));
                }
                else
                    il.Emit(OpCodes.Call, baseType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
                il.Emit(OpCodes.Ret);

                var getIdx = typeof(ITableFieldData).GetMethod("GetUserFieldIdx");
                var setIdx = typeof(ITableFieldData).GetMethod("SetUserFieldIdx");
                foreach (var fld in fields)
                {
                    var name = fld?.PropName;
                    if (name == null || fld._Delete || fld.Index < 0 || baseType.GetProperty(name) != null)
                        continue;
                    var type = fld.PropertyType;
                    var prop = tb.DefineProperty(name, PropertyAttributes.None, type, null);
                    const MethodAttributes attr = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

                    var get = tb.DefineMethod("get_" + name, attr, type, Type.EmptyTypes);
                    il = get.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldc_I4, fld.Index);
                    il.Emit(OpCodes.Callvirt, getIdx);
                    il.Emit(OpCodes.Call, typeof(TableUserTypes).GetMethod(nameof(Value)).MakeGenericMethod(type));
                    il.Emit(OpCodes.Ret);
                    prop.SetGetMethod(get);

                    var set = tb.DefineMethod("set_" + name, attr, null, new[] { type });
                    il = set.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldc_I4, fld.Index);
                    il.Emit(OpCodes.Ldarg_1);
                    if (type.IsValueType)
                        il.Emit(OpCodes.Box, type);
                    il.Emit(OpCodes.Callvirt, setIdx);
                    il.Emit(OpCodes.Ret);
                    prop.SetSetMethod(set);
                }
                return tb.CreateType();
            }
        }

        /// <summary>
        /// The stored value as T; a missing value gives the default of T. Public, since the built
        /// classes call it.
        /// </summary>
        public static T Value<T>(object val)
        {
            if (val == null)
                return default(T);
            if (val is T t)
                return t;
            return (T)Convert.ChangeType(val, typeof(T));
        }
    }
}
