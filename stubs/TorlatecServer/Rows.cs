// Stand-in for the ERP server: the rows of one company, kept in memory per entity type, and the
// CRUD and query methods over them. Records are read and written with the project's own entity
// classes (Torlatec.DataModel), found by the table name the client streams.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Torlatec.API.System;
using Torlatec.Common;

namespace TorlatecServer
{
    class Rows
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        readonly int CompanyId;
        readonly Dictionary<Type, List<TorlatecBaseEntity>> tables = new Dictionary<Type, List<TorlatecBaseEntity>>();
        int nextRowId;

        public Rows(int CompanyId)
        {
            this.CompanyId = CompanyId;
        }

        List<TorlatecBaseEntity> Table(Type type)
        {
            if (!tables.TryGetValue(type, out var t))
                tables.Add(type, t = new List<TorlatecBaseEntity>());
            return t;
        }

        #region entities
        /// <summary>
        /// The entity class of a table name (BaseEntityType().Name), from the project's
        /// assemblies. An abstract table class is read as its first concrete subclass.
        /// </summary>
        static Type Resolve(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var t))
                    return t;
                var all = new[] { typeof(Torlatec.DataModel.Company).Assembly, typeof(TorlatecBaseEntity).Assembly }.SelectMany(a => a.GetTypes())
                    .Where(x => x.IsClass && typeof(TorlatecBaseEntity).IsAssignableFrom(x)).ToList();
                t = all.Where(x => x.Name == name).OrderBy(x => x.Namespace == "Torlatec.DataModel" ? 0 : 1).FirstOrDefault()
                    ?? throw new InvalidOperationException("Unknown table " + name);
                if (t.IsAbstract)
                    t = all.First(x => !x.IsAbstract && t.IsAssignableFrom(x));
                types.Add(name, t);
                return t;
            }
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields);
                if (f != null)
                    return f;
            }
            return null;
        }

        public static void SetField(object rec, string name, object value)
        {
            Field(rec.GetType(), name).SetValue(rec, value);
        }

        static int RowId(TorlatecBaseEntity rec)
        {
            var f = Field(rec.GetType(), "_RowId");
            return f != null && f.FieldType == typeof(int) ? (int)f.GetValue(rec) : 0;
        }

        static void SetRowId(TorlatecBaseEntity rec, int RowId)
        {
            var f = Field(rec.GetType(), "_RowId");
            if (f != null && f.FieldType == typeof(int))
                f.SetValue(rec, RowId);
        }

        /// <summary>
        /// The stored row of rec: by RowId when it has one, else by key, else by Equals. With
        /// byKey only the key is looked for.
        /// </summary>
        int Find(TorlatecBaseEntity rec, bool byKey = false)
        {
            var table = Table(rec.BaseEntityType());
            var id = byKey ? 0 : RowId(rec);
            if (id != 0)
                return table.FindIndex(x => RowId(x) == id);
            if (rec is IdKey key && key.KeyStr != null)
                return table.FindIndex(x => string.Equals(((IdKey)x).KeyStr, key.KeyStr, StringComparison.OrdinalIgnoreCase));
            return byKey ? -1 : table.FindIndex(x => x.Equals(rec));
        }
        #endregion

        #region crud
        /// <summary>
        /// Reads the records of a crud message: the single form (byte 1, which reads as the number
        /// -1, then type and records) or a list (count, then per entry the type, or 0 when it
        /// repeats, and its records). perEntry is 2 for loaded and modified pairs.
        /// </summary>
        static List<TorlatecBaseEntity[]> ReadList(CustomReader r, int perEntry)
        {
            var res = new List<TorlatecBaseEntity[]>();
            var n = (int)r.readNum();
            bool single = n == -1;
            if (single)
                n = 1;
            Type type = null;
            for (int i = 0; i < n; i++)
            {
                var name = r.readString();
                if (name != null || single)
                    type = Resolve(name);
                var recs = new TorlatecBaseEntity[perEntry];
                for (int j = 0; j < perEntry; j++)
                    recs[j] = (TorlatecBaseEntity)r.ToObject(type);
                res.Add(recs);
            }
            return res;
        }

        byte[] Reply(IEnumerable<TorlatecBaseEntity> recs)
        {
            var w = StreamingManagerReuse.Create(CompanyId);
            w.ToStream(recs);
            return w.ToByteArrayAndExit();
        }

        /// <summary>
        /// Adds rec with the next RowId. A key that is stored already is refused, or with
        /// IgnoreKeyErrors (flag 4) replaces the stored row.
        /// </summary>
        ErrorCodes Add(TorlatecBaseEntity rec, byte flags)
        {
            var i = Find(rec, true);
            if (i >= 0 && (flags & 4) == 0)
                return ErrorCodes.RecordExists;
            if (i >= 0)
                return Replace(i, rec);
            SetRowId(rec, ++nextRowId);
            Table(rec.BaseEntityType()).Add(rec);
            return ErrorCodes.Succeeded;
        }

        ErrorCodes Replace(int i, TorlatecBaseEntity rec)
        {
            var table = Table(rec.BaseEntityType());
            SetRowId(rec, RowId(table[i]));
            table[i] = rec;
            return ErrorCodes.Succeeded;
        }

        /// <summary>
        /// Updates the stored row of the first record of each entry with the last one.
        /// </summary>
        ErrorCodes Change(TorlatecBaseEntity[] entry)
        {
            var i = Find(entry[0]);
            return i < 0 ? ErrorCodes.RecordNotFound : Replace(i, entry[entry.Length - 1]);
        }

        ErrorCodes Remove(TorlatecBaseEntity rec)
        {
            var i = Find(rec);
            if (i < 0)
                return ErrorCodes.RecordNotFound;
            Table(rec.BaseEntityType()).RemoveAt(i);
            return ErrorCodes.Succeeded;
        }

        /// <summary>
        /// Runs op on each entry and answers the records that result, or the first error.
        /// </summary>
        object Each(List<TorlatecBaseEntity[]> entries, Func<TorlatecBaseEntity[], ErrorCodes> op)
        {
            foreach (var e in entries)
            {
                var err = op(e);
                if (err != ErrorCodes.Succeeded)
                    return err;
            }
            return Reply(entries.Select(e => e[e.Length - 1]));
        }

        public object Insert(CustomReader r)
        {
            var flags = r.readByte();
            return Each(ReadList(r, 1), e => Add(e[0], flags));
        }

        /// <summary>
        /// pairs: the form with loaded and modified records; else modified records only.
        /// </summary>
        public object Update(CustomReader r, bool pairs)
        {
            r.readByte(); // flags
            return Each(ReadList(r, pairs ? 2 : 1), Change);
        }

        public object Delete(CustomReader r)
        {
            r.readByte(); // flags
            foreach (var e in ReadList(r, 1))
            {
                var err = Remove(e[0]);
                if (err != ErrorCodes.Succeeded)
                    return err;
            }
            return ErrorCodes.Succeeded;
        }

        /// <summary>
        /// Answers the stored rows in the order asked; a row not found is a null record, and
        /// RecordNotFound when none is found.
        /// </summary>
        public object Read(CustomReader r)
        {
            r.readByte(); // flags
            var found = ReadList(r, 1).Select(e => { var i = Find(e[0]); return i < 0 ? null : Table(e[0].BaseEntityType())[i]; }).ToList();
            if (found.All(x => x == null))
                return ErrorCodes.RecordNotFound;
            return Reply(found);
        }

        /// <summary>
        /// Inserts, updates (pairs or modified records) and deletes in one message; answers the
        /// inserted and then the updated records, or Succeeded when there are none.
        /// </summary>
        public object MultiCrud(CustomReader r)
        {
            var flags = r.readByte();
            var pairs = r.readByte() != 0;
            var inserts = ReadList(r, 1);
            var updates = ReadList(r, pairs ? 2 : 1);
            var deletes = ReadList(r, 1);
            var err = inserts.Select(e => Add(e[0], flags)).Concat(updates.Select(Change)).Concat(deletes.Select(e => Remove(e[0])))
                .FirstOrDefault(x => x != ErrorCodes.Succeeded);
            if (err != ErrorCodes.Succeeded || inserts.Count + updates.Count == 0)
                return err;
            return Reply(inserts.Concat(updates).Select(e => e[e.Length - 1]));
        }
        #endregion

        #region query
        /// <summary>
        /// A select as QueryAPI.PackWhere writes it: mode byte (bit 0: a record follows the type),
        /// type, masters (count, then type and record each), where (byte 1 and PropValuePair
        /// array, or 0).
        /// </summary>
        class Select
        {
            public Type Type;
            public TorlatecBaseEntity[] Masters;
            public PropValuePair[] Where;

            public Select(CustomReader r)
            {
                var mode = r.readByte();
                Type = Resolve(r.readString());
                if ((mode & 1) != 0)
                    r.ToObject(Type);
                Masters = new TorlatecBaseEntity[r.readNum()];
                for (int i = 0; i < Masters.Length; i++)
                    Masters[i] = (TorlatecBaseEntity)r.ToObject(Resolve(r.readString()));
                Where = r.readByte() != 0 ? r.ToArray(typeof(PropValuePair)).Cast<PropValuePair>().ToArray() : new PropValuePair[0];
            }
        }

        /// <summary>
        /// The rows of the select's table that belong to its masters (any master of each master
        /// table) and meet every condition of its where.
        /// </summary>
        List<TorlatecBaseEntity> Match(Select s)
        {
            return Table(s.Type).Where(row => s.Masters.GroupBy(m => m.GetType()).All(g => g.Any(m => BelongsTo(row, m)))
                && s.Where.Where(p => p.Nodetype <= SelectType.And && p.OrList != null).All(p => p.OrList.Any(n => Matches(Value(row, p.Prop), n)))).ToList();
        }

        /// <summary>
        /// A query result as UnpackCompression reads it: 4 zero bytes (no compression) when the
        /// client reads compressed replies, the records, and one control byte for the Live target.
        /// </summary>
        object Result(IEnumerable<TorlatecStreamableEntity> recs, bool compression)
        {
            if (!recs.Any())
                return ErrorCodes.NoRecords;
            var w = StreamingManagerReuse.Create(CompanyId);
            if (compression)
                w.FillEmpty(4);
            w.ToStream(recs);
            w.writeByte0();
            return w.ToByteArrayAndExit();
        }

        public object Query(CustomReader r, bool compression)
        {
            return Result(Match(new Select(r)), compression);
        }

        /// <summary>
        /// Child select, master select, flags; answers each master row with its child rows.
        /// </summary>
        public object QueryMasterDetail(CustomReader r, bool compression)
        {
            var child = new Select(r);
            var master = new Select(r);
            r.readNum(); // flags
            var children = Match(child);
            return Result(Match(master).Select(m => new TorlatecMasterDetail { Master = m, Details = children.Where(x => BelongsTo(x, m)).ToArray() }), compression);
        }

        /// <summary>
        /// True when row has the values that its SetMaster(master) sets, apart from the company.
        /// A table without SetMaster belongs to every master.
        /// </summary>
        static bool BelongsTo(TorlatecBaseEntity row, TorlatecBaseEntity master)
        {
            var t = row.GetType();
            var setMaster = t.GetMethod("SetMaster", new[] { typeof(TorlatecBaseEntity) });
            if (setMaster == null)
                return true;
            var empty = Activator.CreateInstance(t);
            var probe = Activator.CreateInstance(t);
            try
            {
                setMaster.Invoke(probe, new object[] { master });
            }
            catch (TargetInvocationException)
            {
                return true; // not a master of this table
            }
            for (; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.Name == "_CompanyId" || !(f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)))
                        continue;
                    var v = f.GetValue(probe);
                    if (!Equals(v, f.GetValue(empty)) && !Equals(v, f.GetValue(row)))
                        return false;
                }
            return true;
        }

        /// <summary>
        /// The value of a filter property: a public property, else the field of that name or with a
        /// leading underscore.
        /// </summary>
        static object Value(object row, string prop)
        {
            var p = row.GetType().GetProperty(prop, BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.GetIndexParameters().Length == 0)
                return p.GetValue(row);
            return (Field(row.GetType(), prop) ?? Field(row.GetType(), "_" + prop))?.GetValue(row);
        }

        static bool Matches(object val, PropValueNode n)
        {
            if (n.AlwaysFalse)
                return false;
            bool res;
            try
            {
                res = Test(val, n);
            }
            catch (FormatException)
            {
                res = false;
            }
            return res != n.IsNot;
        }

        static bool Test(object val, PropValueNode n)
        {
            object arg = n.ObjectValue ?? n.Value;
            if (n.Opr >= CompareOperator.StartsWith2 && n.Opr <= CompareOperator.EndsWith2)
            {
                var s = Convert.ToString(val, CultureInfo.InvariantCulture) ?? "";
                var a = Convert.ToString(arg, CultureInfo.InvariantCulture) ?? "";
                if (n.Opr == CompareOperator.StartsWith2)
                    return s.StartsWith(a, StringComparison.OrdinalIgnoreCase);
                if (n.Opr == CompareOperator.EndsWith2)
                    return s.EndsWith(a, StringComparison.OrdinalIgnoreCase);
                return s.IndexOf(a, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            var c = Compare(val, arg);
            switch (n.Opr)
            {
                case CompareOperator.Equal: return c == 0;
                case CompareOperator.NotEqual: return c != 0;
                case CompareOperator.GreaterThan: return c > 0;
                case CompareOperator.GreaterThanEqual: return c >= 0 && (n.SecundaryObjectValue == null && n.SecundaryValue == null || Compare(val, n.SecundaryObjectValue ?? n.SecundaryValue) <= 0);
                case CompareOperator.LessThan: return c < 0;
                case CompareOperator.LessThanEqual: return c <= 0;
            }
            return false;
        }

        /// <summary>
        /// Compares a row value with a filter value, converted to the row value's type: text
        /// ignoring case, enums by name or number, dates, bools and numbers.
        /// </summary>
        static int Compare(object val, object arg)
        {
            var inv = CultureInfo.InvariantCulture;
            if (val == null || val is string)
                return string.Compare((string)val ?? "", Convert.ToString(arg, inv) ?? "", StringComparison.OrdinalIgnoreCase);
            if (val is Enum && arg is string name && !char.IsDigit(name[0]) && name[0] != '-')
                arg = Enum.Parse(val.GetType(), name, true);
            if (val is DateTime d)
                return d.CompareTo(arg is DateTime a ? a : DateTime.Parse(Convert.ToString(arg, inv), inv));
            if (val is bool b)
                return b.CompareTo(arg is string s ? s == "1" || s != "0" && bool.Parse(s) : Convert.ToBoolean(arg, inv));
            return Convert.ToDouble(val, inv).CompareTo(Convert.ToDouble(arg, inv));
        }
        #endregion
    }
}
