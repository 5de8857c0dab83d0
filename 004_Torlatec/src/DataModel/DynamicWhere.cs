/*
 * Turns a list of property/value conditions into LINQ expression trees and applies them to an
 * IQueryable. Callers fill WhereElements through the AddWhere overloads or take entries out with
 * the FindAndRemove family. GenerateQuery then calls BuildWhere, which walks the list, resolves
 * each name to a record property or a user-defined field, and calls the private AddWhere to turn
 * each valid value node into a typed comparison. BuildWhere also copies option entries into TakeN,
 * SkipN, filter, Distinct and the private sort list, and GenerateQuery reads the filter text and
 * the sort list afterwards. The where and sort lambdas share the parameter pe, so SetRecordType
 * has to match the queried element type before building. QueryReader wraps a query as a plain
 * enumerable.
 */
using System;
using System.Linq;
using Torlatec.Common;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;
using Torlatec.Common.User;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using Torlatec.API.System;
using Torlatec.Common.Utility;
using Torlatec.API.Service;

namespace Torlatec.DataModel
{
    // where handler for data
    public class DynamicWhere
    {
        /// <summary>
        /// Type whose properties BuildWhere searches by name and whose GetUserField accessors are
        /// called for user-defined fields; set through SetRecordType or the copy constructor so it
        /// stays in step with pe.
        /// </summary>
        public Type recordType;
        /// <summary>
        /// The one lambda parameter, named rec, used in every where and sort lambda; the copy
        /// constructor reuses this instance so both objects build against the same parameter.
        /// </summary>
        ParameterExpression pe;
        /// <summary>
        /// Number of entries of all node types, options and sorts included; 0 when the list is
        /// null.
        /// </summary>
        public int Count { get { return WhereElements == null ? 0 : WhereElements.Count; } }
        /// <summary>
        /// When true, comparisons are generated in ExpressionParser's cache mode, nullable members
        /// get a not-null guard, and GenerateQuery skips sorting. The record constructors set it
        /// when the record implements IdKey.
        /// </summary>
        public bool ReadFromCache;
        public int CompanyId;
        public int TableId;
        /// <summary>
        /// TakeN, SkipN, filter and Distinct are filled by BuildWhere from option entries; of
        /// these, GenerateQuery applies only filter itself.
        /// </summary>
        public int TakeN;
        public int SkipN;
        public bool Distinct;

        /// <summary>
        /// When set, GenerateQuery returns as soon as filtering and sorting are done.
        /// </summary>
        public bool IgnoreUserFields;
        public bool HasUserFields;
        public string filter;

        public string orderBy;
        public string groupBy;
        public string groupSelect;

        /// <summary>
        /// Entries in insertion order. The removal helpers reset it to null when it empties, so
        /// readers check for null, not only for a zero count.
        /// </summary>
        internal List<PropValuePair> WhereElements;
        /// <summary>
        /// Sort keys produced by the last complete BuildWhere walk; replaced, not appended to, on
        /// each build.
        /// </summary>
        private List<OrderByElement> OrderBy;
        /// <summary>
        /// One sort key: Fld for a user-defined field or Prop for a record property; GenerateQuery
        /// checks Fld first.
        /// </summary>
        private class OrderByElement
        {
            public TableField Fld;
            public PropertyInfo Prop;
            public bool Descending;
        }
        /// <summary>
        /// The live list, not a copy; null when there are no entries.
        /// </summary>
        public IEnumerable<PropValuePair> WhereList { get { return WhereElements; } }
        /// <summary>
        /// Uses the record's own CompanyId, and its runtime type as the queried type.
        /// </summary>
        public DynamicWhere(TorlatecBaseEntity record) : this(record, record.GetType(), record.CompanyId) { }

        public DynamicWhere(TorlatecBaseEntity record, int CompanyId) : this(record, record.GetType(), CompanyId) { }

        /// <summary>
        /// selectType becomes the queried record type while TableId comes from the record's
        /// ClassId; ReadFromCache switches on when the record implements IdKey.
        /// </summary>
        public DynamicWhere(TorlatecBaseEntity record, Type selectType, int CompanyId) : this(selectType, CompanyId)
        {
            TableId = record.ClassId();
            ReadFromCache = record is IdKey;
        }

        /// <summary>
        /// Starts with no entries; the list is created on first AddWhere.
        /// </summary>
        public DynamicWhere(Type recordType, int CompanyId)
        {
            this.CompanyId = CompanyId;
            SetRecordType(recordType);
        }

        /// <summary>
        /// Replaces the record type and creates a fresh parameter of that type; an expression built
        /// earlier still refers to the old parameter.
        /// </summary>
        public void SetRecordType(Type recordType)
        {
            this.recordType = recordType;
            pe = Expression.Parameter(recordType, "rec");
        }

        /// <summary>
        /// Copies only ReadFromCache, CompanyId, the record type and the shared parameter; TableId,
        /// Take/Skip, filter, sort keys and the user-field flags start at their defaults. With
        /// CopyLst the entry list is a new List holding the same entries, so adding or removing
        /// entries in one object leaves the other's list as it was.
        /// </summary>
        public DynamicWhere(DynamicWhere org, bool CopyLst)
        {
            ReadFromCache = org.ReadFromCache;
            CompanyId = org.CompanyId;
            recordType = org.recordType;
            pe = org.pe;
            if (CopyLst && org.WhereElements != null)
                WhereElements = new List<PropValuePair>(org.WhereElements);
        }

        /// <summary>
        /// Copy with its own entry list; see the copy constructor for which fields carry over.
        /// </summary>
        public DynamicWhere Clone()
        {
            return new DynamicWhere(this, true);
        }

        /// <summary>
        /// With no list yet it adopts the passed list instance itself, so later additions and
        /// removals here also change the caller's list; otherwise the entries are appended.
        /// </summary>
        public void AddWhere(List<PropValuePair> WhereElements)
        {
            if (this.WhereElements == null)
                this.WhereElements = WhereElements;
            else
                this.WhereElements.AddRange(WhereElements);
        }

        /// <summary>
        /// True only with at least one entry; GenerateQuery returns the query untouched otherwise.
        /// Take/Skip or sort entries alone also count.
        /// </summary>
        public bool HasWhere
        {
            get
            {
                return WhereElements != null && WhereElements.Count > 0;
            }
        }

        public void AddWhere(PropValuePair WhereElement)
        {
            if (WhereElements == null)
                WhereElements = new List<PropValuePair>();
            WhereElements.Add(WhereElement);
        }

        /// <summary>
        /// Precondition: the list exists. Unlike the FindAndRemove methods it leaves an emptied
        /// list in place rather than setting it to null; HasWhere still reads false then.
        /// </summary>
        public void RemoveWhere(PropValuePair WhereElement)
        {
           WhereElements.Remove(WhereElement);
        }

        /// <summary>
        /// Builds an entry with one value node, typed Or when IsOr is true so BuildWhere ORs it
        /// with everything built before it instead of ANDing. The returned entry is the stored one,
        /// so further nodes can be added to its OrList.
        /// </summary>
        public PropValuePair AddWhere(string Prop, object searchValue, CompareOperator opr = CompareOperator.Equal, bool IsOr = false)
        {
            var nd = new PropValueNode();
            nd.ObjectValue = searchValue;
            nd.Opr = opr;
            var t = new PropValuePair();
            t.Prop = (Prop);
            t.Nodetype = (IsOr ? SelectType.Or : SelectType.And);
            t.OrList = new List<PropValueNode>(2) { nd };
            AddWhere(t);
            return t;
        }

        /// <summary>
        /// Removes every Aggregate entry from the list, then returns the Arg of the earliest one in
        /// list order whose Prop equals Name: with [Sum(a1), Sum(a2)] the collected list is [a2,
        /// a1] and the backward loop reaches a1 first. The removed entries stay removed even when
        /// none matches; returns null then.
        /// </summary>
        public string FindAndRemove(SelectType Nodetype, string Name)
        {
            var nodes = FindAndRemove(SelectType.Aggregate);
            if (nodes != null)
            {
                for (int x = nodes.Count; (--x >= 0);)
                {
                    var t = nodes[x];
                    if (t.Prop == Name)
                        return t.Arg;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects entries of the given type, removing them while walking from the end, so the
        /// result holds them in reverse list order: [A1, B, A2] gives [A2, A1] and leaves [B]. If
        /// the list holds a single matching entry, the list instance itself is returned and the
        /// field set to null. Returns null when nothing matches; the field becomes null whenever
        /// the list ends up empty.
        /// </summary>
        public List<PropValuePair> FindAndRemove(SelectType Nodetype)
        {
            if (WhereElements == null)
                return null;
            List<PropValuePair> nodes = null;
            for (int x = WhereElements.Count; (--x >= 0);)
            {
                var t = WhereElements[x];
                if (t.Nodetype == Nodetype)
                {
                    if (nodes == null)
                    {
                        if (WhereElements.Count == 1)
                        {
                            nodes = WhereElements;
                            WhereElements = null;
                            return nodes;
                        }
                        nodes = new List<PropValuePair>();
                    }
                    WhereElements.RemoveAt(x);
                    nodes.Add(t);
                }
            }
            if (WhereElements.Count == 0)
                WhereElements = null;
            return nodes;
        }

        /// <summary>
        /// Precondition: the list exists. Removes the entry, sets an emptied list to null, and
        /// clears the Invalid flag on each of its value nodes, so BuildWhere would no longer skip
        /// them if the entry were added again.
        /// </summary>
        public void RemoveNode(PropValuePair node)
        {
            WhereElements.Remove(node);
            if (WhereElements.Count == 0)
                WhereElements = null;
            var cnt = node.OrList.Count;
            for (int x = cnt; (--x >= 0);)
                node.OrList[x].Invalid = false;
        }

        /// <summary>
        /// Removes and returns the last entry whose Prop matches exactly, case included; earlier
        /// entries with the same name stay. Null when none matches.
        /// </summary>
        public PropValuePair FindAndRemove(string Prop)
        {
            if (WhereElements == null)
                return null;
            for (int x = WhereElements.Count; (--x >= 0);)
            {
                var t = WhereElements[x];
                if (t.Prop == Prop)
                {
                    WhereElements.RemoveAt(x);
                    if (WhereElements.Count == 0)
                        WhereElements = null;
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the entry for Property out of this object into dyna, creating dyna for type t with
        /// this CompanyId when needed. Returns dyna unchanged, possibly null, when there is no such
        /// entry.
        /// </summary>
        public DynamicWhere MakeNewWhere(string Property, DynamicWhere dyna, Type t)
        {
            var pvp = FindAndRemove(Property);
            if (pvp != null)
            {
                if (dyna == null)
                    dyna = new DynamicWhere(t, CompanyId);
                dyna.AddWhere(pvp);
            }
            return dyna;
        }

        /// <summary>
        /// Walks the entries in order and returns the combined predicate body over pe, or null when
        /// there are no entries or none yields a comparison. As side effects it records option
        /// entries in TakeN, SkipN, filter and Distinct and replaces the sort list. rec supplies
        /// the table for user-defined field lookups; without it only record properties resolve.
        /// </summary>
        Expression BuildWhere(ITableFieldData rec)
        {
            List<OrderByElement> OrderBy = null;
            Expression expBody = null;
            if (WhereElements == null)
                return null;
            int iCount = 0;
            for (int i = 0; i < WhereElements.Count; i++)
            {
                var pvp = (PropValuePair)WhereElements[i];
                // Node types ordered after Sort are options, not conditions: they only set fields
                // and are never resolved as names.
                if (pvp.Nodetype > SelectType.Sort)
                {
                    if (pvp.Nodetype == SelectType.Take)
                        TakeN = pvp.N;
                    else if (pvp.Nodetype == SelectType.Skip)
                        SkipN = pvp.N;
                    else if (pvp.Nodetype == SelectType.GenerateSQL)
                        filter = pvp.Arg;
                    else if (pvp.Nodetype == SelectType.Distinct)
                        Distinct = true;
                    continue;
                }
                var fieldName = pvp.Prop;
                if (fieldName == null)
                    continue;
                // A leading underscore is stripped before lookup, so "_Name" and "Name" resolve to
                // the same property.
                if (fieldName[0] == '_')
                    fieldName = fieldName.Remove(0, 1);
                var def = (TableField)null;
                // Resolution order: exact property name, then a case-insensitive match over all
                // properties, then a non-deleted user-defined field of rec's user-field table,
                // also matched case-insensitively.
                var FieldType = recordType.GetProperty(fieldName);
                if (FieldType == null)
                {
                    var props = recordType.GetProperties();
                    for (int x = props.Length; (--x >= 0);)
                    {
                        PropertyInfo rt = props[x];
                        if (String.Compare(rt.Name, fieldName, true) == 0)
                        {
                            FieldType = rt;
                            break;
                        }
                    }
                    if (FieldType == null)
                    {
                        if (rec != null)
                        {
                            var defs = TableFieldDataRow.GetFieldDef(CompanyId, rec.UserFieldTableId());
                            if (defs != null)
                            {
                                for (int x = 0; x < defs.Length; x++)
                                {
                                    var fld = defs[x];
                                    if (fld._Delete == false && String.Compare(fld.PropName, fieldName, true) == 0)
                                    {
                                        def = fld;
                                        break;
                                    }
                                }
                            }
                        }
                        // An unresolved name makes the whole predicate a constant false, dropping
                        // conditions already built; the method returns before the sort list is
                        // stored, so the previous sort list stays.
                        if (def == null)
                            return Expression.Constant(IdObject.get(false));
                    }
                }
                // Sort entries use the resolved property or field and count toward the same limit
                // of 100 terms as value nodes; past it the walk stops and later entries are
                // ignored.
                if (pvp.Nodetype == SelectType.Sort)
                {
                    if (++iCount > 100)
                        break;
                    if (OrderBy == null)
                        OrderBy = new List<OrderByElement>();
                    OrderBy.Add(new OrderByElement() { Prop = FieldType, Fld = def, Descending = pvp.Descending });
                    continue;
                }

                // Or-type entries are ORed onto everything built before them; other entries are
                // ANDed.
                var isOr = pvp.Nodetype == SelectType.Or;
                Expression exp = null;

                for (int j = 0; j < pvp.OrList.Count; j++)
                {
                    var nd = pvp.OrList[j];
                    // Invalid nodes are skipped. Past 100 counted terms the remaining nodes of
                    // this entry are skipped, and so are the nodes of every later entry, because
                    // the counter keeps rising.
                    if (nd.Invalid)
                        continue;
                    if (++iCount > 100)
                        break;
                    var ShouldFixSecondaryValue = false;
                    if (nd.Opr == CompareOperator.Equal)
                    {
                        // Equality on a date becomes a range. Here it turns into ">= value" (or
                        // "< value" with IsNot), and below the matching end-of-day bound is added.
                        if ((FieldType != null && FieldType.PropertyType == typeof(DateTime)) || (def != null && (CustomTypeCode)def.FieldTypeInternal() == CustomTypeCode.Date))
                        {
                            nd.Opr = nd.IsNot ? CompareOperator.LessThan : CompareOperator.GreaterThanEqual;
                            // The flag makes the block below take the end bound from
                            // lastSearchValue, the date AddWhere has just parsed.
                            ShouldFixSecondaryValue = true;
                        }
                    }
                    Expression subExp;
                    // AlwaysFalse nodes skip parsing and contribute a constant false.
                    if (nd.AlwaysFalse)
                        subExp = Expression.Constant(IdObject.get(false));
                    else
                        subExp = AddWhere(FieldType, def, nd.Value, nd.ObjectValue, nd.Opr, pvp.type);

                    if (subExp != null)
                    {
                        if (ShouldFixSecondaryValue)
                        {
                            // lastSearchValue holds the value parsed by the AddWhere call just
                            // above, so this has to follow that call directly. A midnight value is
                            // widened to the last second of its day: 00:00:00 plus 86399 seconds
                            // gives 23:59:59, so "= day" becomes ">= 00:00:00 and <= 23:59:59". A
                            // value with a time of day keeps it, making both bounds equal.
                            if (lastSearchValue is DateTime)
                            {
                                DateTime dt = (DateTime)lastSearchValue;
                                if (dt.TimeOfDay == TimeSpan.Zero)
                                    dt = dt.AddSeconds(60 * 60 * 24 - 1);
                                nd.SecundaryObjectValue = dt;
                            }
                            else
                                nd.SecundaryObjectValue = lastSearchValue;
                        }
                        // A second value adds a bound: field <= second, ANDed with the first
                        // comparison, or with IsNot field > second, ORed with it, which in the
                        // date case gives "before the day or after it".
                        if (nd.SecundaryValue != null || nd.SecundaryObjectValue != null)
                        {
                            var subExp2 = AddWhere(FieldType, def, nd.SecundaryValue, nd.SecundaryObjectValue, nd.IsNot ? CompareOperator.GreaterThan : CompareOperator.LessThanEqual, pvp.type);
                            if (subExp2 != null)
                            {
                                if (nd.IsNot)
                                    subExp = Expression.OrElse(subExp, subExp2);
                                else
                                    subExp = Expression.AndAlso(subExp, subExp2);
                            }
                        }
                        else if (nd.IsNot)
                            subExp = Expression.NotEqual(subExp, Expression.Constant(IdObject.get(true)));

                        if (exp == null)
                            exp = subExp;
                        else
                        {
                            // Within one entry, NotEqual nodes are ANDed (x != 1 and x != 2) while
                            // other nodes are ORed (x = 1 or x = 2). The parity of iCount decides
                            // which side the new term goes on; the logical result is the same
                            // either way.
                            if (nd.Opr == CompareOperator.NotEqual)
                                exp = Expression.AndAlso(exp, subExp);
                            else
                            {
                                if (iCount % 2 == 0)
                                    exp = Expression.OrElse(subExp, exp);
                                else
                                    exp = Expression.OrElse(exp, subExp);
                            }
                        }
                    }
                }

                if (exp != null)
                {
                    if (expBody == null)
                        expBody = exp;
                    else
                    {
                        if (isOr)
                            expBody = Expression.OrElse(expBody, exp);
                        else
                        {
                            if (iCount % 2 == 0)
                                expBody = Expression.AndAlso(expBody, exp);
                            else
                                expBody = Expression.AndAlso(exp, expBody);
                        }
                    }
                }
            }

            // Stored only after a full walk, replacing the sort keys of any earlier build.
            this.OrderBy = OrderBy;
            return expBody;
        }

        /// <summary>
        /// True for Nullable&lt;T&gt; such as int?; GetNonNullableType then returns T, int in that
        /// case, and needs a generic type to be passed.
        /// </summary>
        public static bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
        public static Type GetNonNullableType(Type type)
        {
            return type.GetGenericArguments()[0];
        }
        /// <summary>
        /// Builds rec.GetUserFieldX(index) for a user-defined field, choosing the accessor by the
        /// field's internal type code; FieldNo is one-based, so field 3 reads index 2. Type codes
        /// not listed give null, which the private AddWhere turns into a dropped term. BaseType has
        /// to declare the accessor with a single int parameter.
        /// </summary>
        static Expression GetUserDefinedField(ParameterExpression pe, TableField fld, Type BaseType)
        {
            string Method;
            switch ((CustomTypeCode)fld.FieldTypeInternal())
            {
                case CustomTypeCode.Bool:   Method = "GetUserFieldBoolean"; break;
                case CustomTypeCode.DateTime:
                case CustomTypeCode.Date:     Method = "GetUserFieldDateTime"; break;
                case CustomTypeCode.String:
                case CustomTypeCode.Enum:   Method = "GetUserFieldString"; break;
                case CustomTypeCode.Long:
                case CustomTypeCode.Money:
                case CustomTypeCode.Long10: Method = "GetUserFieldInt64"; break;
                case CustomTypeCode.Double: Method = "GetUserFieldDouble"; break;
                case CustomTypeCode.Float:  Method = "GetUserFieldSingle"; break;
                default: return null;
            }
            var method = BaseType.GetMethod(Method, new Type[] { typeof(int) });
            var arg = Expression.Constant(IdObject.get(fld.FieldNo - 1));
            var exprCall = Expression.Call(pe, method, arg);
            return exprCall;
        }
        /// <summary>
        /// Reads a number from text: values above 32767, the Int16 maximum, are DateTime ticks,
        /// moved back one minute when they carry a time of day and then packed with SmallDate;
        /// smaller values are taken as already-packed dates. Any conversion failure yields 0.
        /// </summary>
        public static short GetDate(string input)
        {
            try
            {
                var x = NumberConvert.ToInt(input);
                if (x > 32767)
                {
                    var dt = new DateTime(x);
                    if (dt.TimeOfDay != TimeSpan.Zero)
                        dt = dt.AddMinutes(-1);
                    return SmallDate.Pack(dt);
                }
                return (short)x;
            }
            catch { return 0; }
        }
        /// <summary>
        /// Same decoding as GetDate but returns the DateTime, unpacking small values with
        /// SmallDate; a failure yields DateTime.MinValue.
        /// </summary>
        public static DateTime GetDateTime(string input)
        {
            try
            {
                var x = NumberConvert.ToInt(input);
                if (x > 32767)
                {
                    var dt = new DateTime(x);
                    if (dt.TimeOfDay != TimeSpan.Zero)
                        dt = dt.AddMinutes(-1);
                    return dt;
                }
                return SmallDate.Unpack((short)x);
            }
            catch { return DateTime.MinValue; }
        }

        /// <summary>
        /// Search value of the most recent private AddWhere call, set just before its operator
        /// switch; BuildWhere reads it to derive the end bound of a date equality.
        /// </summary>
        object lastSearchValue;

        /// <summary>
        /// Builds one comparison of a property (FieldType) or, when FieldType is null, a
        /// user-defined field (fld) against a value. A given searchValue is used as it is;
        /// otherwise StringValue is first converted to the member's type. Returns null when the
        /// term should be left out, or a constant when its result is fixed.
        /// </summary>
        Expression AddWhere(PropertyInfo FieldType, TableField fld, string StringValue, object searchValue, CompareOperator opr, int type = 0)
        {
            int mask = -1;
            bool AddNotNull = false;
            Type t;
            string PropName;
            if (FieldType != null)
            {
                t = FieldType.PropertyType;
                PropName = FieldType.Name;
            }
            else
            {
                t = fld.PropertyType;
                // User-defined Int64 fields other than Money are read as plain integers; Money
                // fields, and Int64 properties without type 2 or 3, are parsed further down as
                // decimals scaled by 100.
                if (t == typeof(Int64) && fld._FieldType != CustomTypeCode.Money)
                    type = 3; // if changed please also change below
                PropName = fld._Name;
                // String and enum user fields get a member != null test ANDed in front of the
                // comparison.
                if (fld._FieldType == CustomTypeCode.String || fld._FieldType == CustomTypeCode.Enum)
                    AddNotNull = true;
            }
            bool nullable = IsNullableType(t);
            Type UnderlyingType;
            if (nullable)
            {
                UnderlyingType = GetNonNullableType(t);
                // For nullable members the guard depends only on ReadFromCache, overriding the
                // string-field setting above.
                AddNotNull = ReadFromCache;
            }
            else
                UnderlyingType = t;
            if (searchValue == null)
            {
                // The literal text "null" searches for null on nullable members.
                if (nullable && StringValue == "null")
                    searchValue = null;
                else if (UnderlyingType == typeof(string))
                {
                    // Text for operators from StartsWith2 through EndsWith2 in the enum's order is
                    // lowercased; the text "null" on a string means a null comparison.
                    if (opr >= CompareOperator.StartsWith2 && opr <= CompareOperator.EndsWith2)
                        StringValue = StringValue?.ToLower();
                    searchValue = StringValue;
                    if (StringValue == "null")
                    {
                        searchValue = null;
                        nullable = true;
                    }
                }
                else if (UnderlyingType.IsEnum)
                {
                    // Enum text is parsed as a number and compared as Int32; marking it nullable
                    // makes the member get converted to Int32 below.
                    searchValue = IdObject.get((int)NumberConvert.ToInt(StringValue));
                    UnderlyingType = typeof(Int32);
                    nullable = true;
                }
                else if (UnderlyingType == typeof(DateTime))
                {
                    DateTime dt;
                    // Same decoding as GetDateTime; dates before the year in the check are raised
                    // to the start of that year.
                    long x = NumberConvert.ToInt(StringValue);
                    if (x > 32767)
                    {
                        dt = new DateTime(x);
                        if (dt.TimeOfDay != TimeSpan.Zero)
                            dt = dt.AddMinutes(-1);
                    }
                    else
                        dt = SmallDate.Unpack((short)x);
                    if (dt.Year < 1753)
                        dt = new DateTime(1753, 1, 1);
                    searchValue = dt;
                }
                else if (type == 4)
                {
                    // type 4 parses a double; text that isn't a number drops the term.
                    var dbl =  NumberConvert.ToDouble(StringValue);
                    if (!double.IsNaN(dbl))
                        searchValue = dbl;
                    else
                        return null;
                }
                else if (UnderlyingType == typeof(Int16))
                {
                    // Out-of-range Int16 text gives a null search value, which for a non-nullable
                    // property later compares against 0: "40000" matches fields equal to 0.
                    long x = NumberConvert.ToInt(StringValue);
                    if (x < Int16.MinValue || x > Int16.MaxValue)
                        searchValue = null;
                    else
                        searchValue = IdObject.get((Int16)x);
                }
                else if (UnderlyingType == typeof(Int64))
                {
                    // Integer Int64: 0 on a nullable member means null. Otherwise the text is read
                    // as a decimal and scaled by 100, so "12.5" becomes 1250; non-numeric text
                    // leaves the search value null.
                    if (type == 2 || type == 3)
                    {
                        long x = NumberConvert.ToInt(StringValue);
                        if (x == 0 && nullable)
                            searchValue = null;
                        else
                            searchValue = IdObject.get(x);
                    }
                    else
                    {
                        var dbl = NumberConvert.ToDouble(StringValue);
                        if (!double.IsNaN(dbl))
                            searchValue = IdObject.get(NumberConvert.ToLong(dbl * 100));
                    }
                }
                else if (UnderlyingType == typeof(Int32))
                {
                    // 0 on a nullable member means null. User-defined fields get a long value,
                    // properties an int.
                    long x = NumberConvert.ToInt(StringValue);
                    if (x == 0 && nullable)
                        searchValue = null;
                    else if (fld != null)
                        searchValue = IdObject.get(x);
                    else
                        searchValue = IdObject.get((int)x);
                }
                else if (UnderlyingType == typeof(byte))
                {
                    // Text outside 0..255 drops the term.
                    long x = NumberConvert.ToInt(StringValue);
                    if (x < Byte.MinValue || x > Byte.MaxValue)
                        return null;
                    else if (x == 0 && nullable)
                        searchValue = null;
                    else
                        searchValue = IdObject.get((byte)x);
                }
                else if (UnderlyingType == typeof(Boolean))
                {
                    UnderlyingType = typeof(Boolean);
                    // Only "1" or "true", in any case, is true. Ordering operators are rewritten
                    // because false < true: with true, >= becomes =, < becomes !=, > is always
                    // false and <= always true; with false, <= becomes =, > becomes !=, < is
                    // always false and >= always true.
                    bool val = StringValue == "1" || String.Compare(StringValue, "true", true) == 0;
                    searchValue = IdObject.get(val);
                    if (val)
                    {
                        if (opr == CompareOperator.GreaterThanEqual)
                            opr = CompareOperator.Equal;
                        else if (opr == CompareOperator.LessThan)
                            opr = CompareOperator.NotEqual;
                        else if (opr == CompareOperator.GreaterThan)
                            return Expression.Constant(IdObject.get(false));
                        else if (opr == CompareOperator.LessThanEqual)
                            return Expression.Constant(IdObject.get(true));
                    }
                    else
                    {
                        if (opr == CompareOperator.LessThanEqual)
                            opr = CompareOperator.Equal;
                        else if (opr == CompareOperator.GreaterThan)
                            opr = CompareOperator.NotEqual;
                        else if (opr == CompareOperator.LessThan)
                            return Expression.Constant(IdObject.get(false));
                        else if (opr == CompareOperator.GreaterThanEqual)
                            return Expression.Constant(IdObject.get(true));
                    }
                }
                else if (fld != null && UnderlyingType == typeof(int))
                    searchValue = IdObject.get(NumberConvert.ToInt(StringValue));
                else
                    searchValue = String2Object.Parse(StringValue, UnderlyingType);
            }

            try
            {
                Expression member;
                // Member is the property itself or the user-field accessor call; a null accessor
                // for an unsupported type code drops the term.
                if (fld == null)
                    member = Expression.Property(pe, FieldType);
                else
                    member = GetUserDefinedField(pe, fld, recordType);
                if (member == null)
                    return null;

                Expression constant;
                Expression body;
                Expression left = member;

                lastSearchValue = searchValue;

                if (searchValue != null)
                {
                    constant = Expression.Constant(searchValue);
                    // A nullable member is converted to its underlying type so it compares with
                    // the non-null constant, as with int? against 5.
                    if (nullable)
                        left = Expression.Convert(member, UnderlyingType);
                }
                else
                {
                    // A null search value compares against a per-type default instead: null for
                    // nullable properties and strings, DateTime.MinValue for dates, and zero of
                    // the matching numeric type otherwise. The not-null guard is dropped in this
                    // case.
                    AddNotNull = false;
                    object val;
                    if (fld == null && nullable)
                        val = null;
                    else if (t == typeof(string))
                        val = null;
                    else if (t == typeof(DateTime))
                        val = IdObject.get((DateTime)DateTime.MinValue);
                    else if (t == typeof(Int16))
                        val = IdObject.get((Int16)0);
                    else if (UnderlyingType == typeof(double))
                        val = IdObject.get((double)0);
                    else if (UnderlyingType == typeof(float))
                        val = IdObject.get((float)0);
                    else if (t == typeof(Int32))
                        val = IdObject.get((Int32)0);
                    else
                        val = IdObject.get((Int64)0);

                    constant = Expression.Constant(val, t);
                }

                // Equality and ordering comparisons come from ExpressionParser, in cache or
                // non-cache mode according to ReadFromCache.
                switch (opr)
                {
                    case CompareOperator.Equal:
                        body = ExpressionParser.GenerateEqual(left, constant, ReadFromCache); break;

                    case CompareOperator.NotEqual:
                        body = ExpressionParser.GenerateNotEqual(left, constant, ReadFromCache); break;

                    case CompareOperator.GreaterThan:
                        body = ExpressionParser.GenerateGreaterThan(left, constant, ReadFromCache); break;

                    case CompareOperator.GreaterThanEqual:
                        body = ExpressionParser.GenerateGreaterThanEqual(left, constant, ReadFromCache); break;

                    case CompareOperator.LessThan:
                        body = ExpressionParser.GenerateLessThan(left, constant, ReadFromCache); break;

                    case CompareOperator.LessThanEqual:
                        body = ExpressionParser.GenerateLessThanEqual(left, constant, ReadFromCache); break;

                    case CompareOperator.StartsWith2:
                        // Text operators with a null search value match nothing; StartsWith2 and
                        // EndsWith2 on a non-string member drop the term.
                        if (searchValue == null)
                            return Expression.Constant(IdObject.get(false));
                        if (UnderlyingType != typeof(String))
                            return null;
                        body = ExpressionParser.GenerateStartsWith(left, constant, ReadFromCache);
                        break;

                    case CompareOperator.EndsWith2:
                        if (searchValue == null)
                            return Expression.Constant(IdObject.get(false));
                        if (UnderlyingType != typeof(String))
                            return null;
                        body = ExpressionParser.GenerateEndsWith(left, constant, ReadFromCache);
                        break;

                    case CompareOperator.Contains2:
                        if (searchValue == null)
                            return Expression.Constant(IdObject.get(false));
                        body = ExpressionParser.GenerateContains(left, constant, UnderlyingType, ReadFromCache);
                        break;

                    case CompareOperator.And:
                        // Bit test: the member is converted to Int32 and ANDed with the value, and
                        // a non-zero result matches; 6 & 2 = 2 matches while 5 & 2 = 0 does not.
                        left = Expression.Convert(left, typeof(Int32));
                        body = Expression.And(left, constant);
                        if (mask >= 0)
                            body = Expression.Equal(body, Expression.Constant(IdObject.get(mask)));
                        else
                            body = Expression.NotEqual(body, Expression.Constant(IdObject.get((int)0)));
                        break;

                    default:
                        body = null; break;
                }

                // The guard is ANDed in front, so the comparison runs only on rows that have a
                // value.
                if (AddNotNull)
                {
                    var notnull = Expression.NotEqual(member, Expression.Constant(null));
                    body = Expression.AndAlso(notnull, body);
                }

                return body;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Builds rec =&gt; (object)rec.Prop for a property, boxing value types so any property
        /// fits a Func&lt;TSource, object&gt;.
        /// </summary>
        private static Expression<Func<TSource, object>> GetExpression<TSource>(ParameterExpression param, PropertyInfo Prop)
        {
            var expr = Expression.Convert(Expression.Property(param, Prop), typeof(object));
            return Expression.Lambda<Func<TSource, object>>(expr, param);
        }

        /// <summary>
        /// Takes the RowId entry out of the where, whether or not a row id results, and returns its
        /// value when its last node is an equality, else 0. Also 0 for a null where or when there
        /// is no RowId entry.
        /// </summary>
        public static int CheckRowId(DynamicWhere dynaWhere)
        {
            if (dynaWhere == null)
                return 0;
            var cacheWhere = dynaWhere.FindAndRemove("RowId");
            if (cacheWhere != null)
            {
                for (int x = cacheWhere.OrList.Count; (--x >= 0);)
                {
                    var nd = cacheWhere.OrList[x];
                    if (nd.Opr == CompareOperator.Equal)
                        return (int)NumberConvert.ToInt(nd.Value);
                    else
                        return 0;
                }
            }
            return 0;
        }
        /// <summary>
        /// Looks the row up in the cache and returns it as a one-element array, or an empty array
        /// when the cache has no such row. The cast goes through object, so T has to match the
        /// cached record's type or the cast throws.
        /// </summary>
        public static T[] GenerateQueryFromRowId<T>(SQLCache TableCache, int RowId)
        {
            var rec = TableCache.Get(RowId);
            if (rec == null)
                return new T[0];
            else
                return new T[] { (T)(object)rec };
        }

        /// <summary>
        /// Same as the overload without a record, so user-defined fields can't be resolved.
        /// </summary>
        public IQueryable<TSource> GenerateQuery<TSource>(IQueryable<TSource> query) where TSource : class
        {
            return GenerateQuery<TSource>(query, null);
        }

        /// <summary>
        /// Applies, in this order, the built predicate as Queryable.Where, the dynamic filter text,
        /// then sorting. ElementType overrides the element type given to the Where and sort calls,
        /// for when the query's own element type differs from the record type. With no entries the
        /// query is returned untouched.
        /// </summary>
        public IQueryable<TSource> GenerateQuery<TSource>(IQueryable<TSource> query, ITableFieldData rec, Type ElementType = null) where TSource : class
        {
            if (!HasWhere)
                return query;
            DynamicWhere where2 = null;
            ParameterExpression[] Param = new ParameterExpression[] { pe };
            Expression whereCall = BuildWhere(rec);
            if (whereCall != null)
            {
                var lambda = System.Linq.Expressions.Expression.Lambda(whereCall, Param);
                // The lambda is quoted so the query provider receives it as an expression tree; a
                // failure in the provider's CreateQuery is rethrown with a hint on how the entries
                // should be generated.
                var resultExp = Expression.Call(typeof(System.Linq.Queryable), "Where", new Type[] { ElementType ?? query.ElementType }, query.Expression, Expression.Quote(lambda));
                if (resultExp != null)
                {
                    try { query = query.Provider.CreateQuery<TSource>(resultExp); }
                    catch (Exception Ex) { throw new Exception(Ex.Message + ". Use 'PropValuePair.GenereteWhereElements()' instead of 'PropValuePair.GenereteWhere()'"); }
                }
            }

            // Text from a GenerateSQL entry is applied through System.Linq.Dynamic.Core when
            // shorter than 500 characters, with ReadFromCache passed as its argument value; longer
            // text is ignored.
            if (filter != null && filter.Length < 500)
                query = System.Linq.Dynamic.Core.DynamicQueryableExtensions.Where(query, filter, ReadFromCache);

            // Sorting is skipped for cache reads. The first key uses OrderBy or OrderByDescending
            // and later keys ThenBy or ThenByDescending, for at most 8 keys; the key type is
            // passed because the generic sort methods need it.
            if (OrderBy != null && !ReadFromCache)
            {
                var expQuery = query.Expression;
                var strSort = "OrderBy";
                var strSort2 = "OrderByDescending";
                var iCount = 0;

                foreach (var descend in OrderBy)
                {
                    if (++iCount > 8)
                        break;
                    Expression member;
                    Type FieldType;
                    if (descend.Fld != null)
                    {
                        member = GetUserDefinedField(pe, descend.Fld, recordType);
                        FieldType = descend.Fld.PropertyType;
                    }
                    else
                    {
                        FieldType = descend.Prop.PropertyType;
                        member = Expression.Property(pe, descend.Prop);
                    }
                    var sortLambdaExp = System.Linq.Expressions.Expression.Lambda(member, Param);
                    expQuery = Expression.Call(typeof(System.Linq.Queryable),
                            descend.Descending ? strSort2 : strSort,
                            new Type[] { ElementType ?? query.ElementType, FieldType },
                            expQuery, Expression.Quote(sortLambdaExp));
                    strSort = "ThenBy";
                    strSort2 = "ThenByDescending";
                }
                query = query.Provider.CreateQuery<TSource>(expQuery);
            }

            if (where2 == null || IgnoreUserFields)
                return query;

            QueryReader<TSource> qr = new QueryReader<TSource>(query);
            query = qr.AsQueryable();
            ReadFromCache = true;
            where2.ReadFromCache = true;
            return where2.GenerateQuery<TSource>(query, rec);
        }

        /// <summary>
        /// Non-generic variant for a query whose element type is known only at run time: it applies
        /// just the predicate, with no user-defined fields, filter text or sorting.
        /// </summary>
        public IQueryable GenerateQueryGeneric(IQueryable query)
        {
            if (!HasWhere)
                return query;

            ParameterExpression[] Param = new ParameterExpression[] { pe };
            Expression whereCall = BuildWhere(null);

            if (whereCall != null)
            {
                var lambda = System.Linq.Expressions.Expression.Lambda(whereCall, Param);
                var resultExp = Expression.Call(typeof(System.Linq.Queryable), "Where", new Type[] { query.ElementType }, query.Expression, Expression.Quote(lambda));
                if (resultExp != null)
                {
                    try { query = query.Provider.CreateQuery(resultExp); }
                    catch (Exception Ex) { throw new Exception(Ex.Message + ". Use 'PropValuePair.GenereteWhereElements()' instead of 'PropValuePair.GenereteWhere()'"); }
                }
            }
            return query;
        }
    }

    /// <summary>
    /// Wraps a query as a plain IEnumerable&lt;T&gt;, and enumerating it runs the wrapped query
    /// each time. Because it isn't an IQueryable, AsQueryable over it yields an in-memory query
    /// that applies later operators to the fetched rows.
    /// </summary>
    public class QueryReader<T> : IEnumerable<T>
    {
        private readonly IQueryable<T> query;

        public QueryReader(IQueryable<T> query)
        {
            this.query = query;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return query.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return query.GetEnumerator();
        }
    }
}
