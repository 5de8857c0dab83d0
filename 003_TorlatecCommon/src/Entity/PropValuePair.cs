using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Torlatec.Common
{
    /// <summary>
    /// One element of a query filter: a property with the values it is compared with, joined by
    /// OR, or a setting such as sort, take or skip.
    /// </summary>
    public class PropValuePair : TorlatecStreamableEntity
    {
        public const int CLASSID = 2574;

        public SelectType Nodetype;
        public string Prop;
        /// <summary>
        /// The where text of WhereFromString and GenerateSQL, or the value of a parameter.
        /// </summary>
        public string Arg;
        /// <summary>
        /// Row count of Take and Skip.
        /// </summary>
        public int N;
        public bool Descending;
        public bool NoCheck;
        public int type;
        public List<PropValueNode> OrList;

        /// <summary>
        /// Builds a filter from what a user typed for a property: values separated by ';' are
        /// joined with OR; "a..b", "a.." and "..b" are ranges; a leading '!' negates; '*' at the
        /// start or end searches for the text at the end, start or anywhere; a leading &gt;, &gt;=,
        /// &lt; or &lt;= compares. Returns null when nothing was typed.
        /// </summary>
        public static PropValuePair GenereteWhereElements(string Prop, Type PropType, string UserInput)
        {
            if (string.IsNullOrWhiteSpace(UserInput))
                return null;
            var pair = new PropValuePair() { Prop = Prop, Nodetype = SelectType.And, OrList = new List<PropValueNode>() };
            foreach (var part in UserInput.Split(';'))
            {
                var node = PropValueNode.Parse(part.Trim(), PropType);
                if (node != null)
                    pair.OrList.Add(node);
            }
            return pair.OrList.Count > 0 ? pair : null;
        }

        public static PropValuePair GenereteWhereElements(PropertyInfo Prop, string UserInput)
        {
            return GenereteWhereElements(Prop.Name, Prop.PropertyType, UserInput);
        }

        /// <summary>
        /// A named parameter of a query, with the value typed by the user.
        /// </summary>
        public static PropValuePair GenereteParameter(string Name, Type ParameterType, string UserInput)
        {
            if (UserInput == null)
                return null;
            var node = new PropValueNode() { Value = UserInput, Opr = CompareOperator.Equal };
            return new PropValuePair() { Prop = Name, Arg = UserInput, Nodetype = SelectType.And, OrList = new List<PropValueNode>() { node } };
        }

        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeByte((byte)Nodetype);
            w.write(Prop);
            w.write(Arg);
            w.writeNum(N);
            w.write(Descending);
            w.write(NoCheck);
            w.writeNum(type);
            var cnt = OrList != null ? OrList.Count : 0;
            w.writeNum(cnt);
            for (int i = 0; i < cnt; i++)
                OrList[i].save(w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            Nodetype = (SelectType)r.readByte();
            Prop = r.readString();
            Arg = r.readString();
            N = (int)r.readNum();
            Descending = r.readBoolean();
            NoCheck = r.readBoolean();
            type = (int)r.readNum();
            var cnt = (int)r.readNum();
            OrList = cnt > 0 ? new List<PropValueNode>(cnt) : null;
            for (int i = 0; i < cnt; i++)
                OrList.Add(PropValueNode.load(r));
        }
    }

    /// <summary>
    /// One comparison of a filter element. With a secondary value the node is a range, from Value
    /// to SecundaryValue; IsNot turns it into "outside the range".
    /// </summary>
    public class PropValueNode
    {
        public CompareOperator Opr;
        public string Value;
        public object ObjectValue;
        public string SecundaryValue;
        public object SecundaryObjectValue;
        public bool IsNot;
        public bool Invalid;
        public bool AlwaysFalse;

        internal static PropValueNode Parse(string text, Type PropType)
        {
            if (text.Length == 0)
                return null;
            var node = new PropValueNode() { Opr = CompareOperator.Equal };
            if (text[0] == '!')
            {
                node.IsNot = true;
                text = text.Substring(1).TrimStart();
            }
            var range = text.IndexOf("..", StringComparison.Ordinal);
            if (range >= 0)
            {
                var from = text.Substring(0, range).Trim();
                var to = text.Substring(range + 2).Trim();
                if (from.Length > 0)
                {
                    node.Opr = CompareOperator.GreaterThanEqual;
                    node.Value = from;
                    if (to.Length > 0)
                        node.SecundaryValue = to;
                }
                else if (to.Length > 0)
                {
                    node.Opr = CompareOperator.LessThanEqual;
                    node.Value = to;
                }
                else
                    return null;
                return node;
            }
            if (text.StartsWith(">=") || text.StartsWith("<="))
            {
                node.Opr = text[0] == '>' ? CompareOperator.GreaterThanEqual : CompareOperator.LessThanEqual;
                text = text.Substring(2).Trim();
            }
            else if (text[0] == '>' || text[0] == '<')
            {
                node.Opr = text[0] == '>' ? CompareOperator.GreaterThan : CompareOperator.LessThan;
                text = text.Substring(1).Trim();
            }
            else if (PropType == typeof(string) && text.Length > 1 && (text[0] == '*' || text[text.Length - 1] == '*'))
            {
                var start = text[0] == '*';
                var end = text[text.Length - 1] == '*';
                node.Opr = start && end ? CompareOperator.Contains2 : (start ? CompareOperator.EndsWith2 : CompareOperator.StartsWith2);
                text = text.Trim('*');
            }
            node.Value = text;
            return node;
        }

        internal void save(CustomWriter w)
        {
            w.writeByte((byte)Opr);
            w.write(Value);
            w.write(SecundaryValue);
            writeObject(ObjectValue, w);
            writeObject(SecundaryObjectValue, w);
            w.writeByte((byte)((IsNot ? 1 : 0) | (Invalid ? 2 : 0) | (AlwaysFalse ? 4 : 0)));
        }

        internal static PropValueNode load(CustomReader r)
        {
            var node = new PropValueNode();
            node.Opr = (CompareOperator)r.readByte();
            node.Value = r.readString();
            node.SecundaryValue = r.readString();
            node.ObjectValue = readObject(r);
            node.SecundaryObjectValue = readObject(r);
            var flags = r.readByte();
            node.IsNot = (flags & 1) != 0;
            node.Invalid = (flags & 2) != 0;
            node.AlwaysFalse = (flags & 4) != 0;
            return node;
        }

        /// <summary>
        /// A type byte, then the value: 0 null, 1 text, 2 whole number, 3 double, 4 date as ticks,
        /// 5 bool. Other types are sent as their invariant text.
        /// </summary>
        static void writeObject(object val, CustomWriter w)
        {
            switch (val)
            {
                case null: w.writeByte0(); break;
                case bool b: w.writeByte(5); w.write(b); break;
                case DateTime d: w.writeByte(4); w.write(d.Ticks); break;
                case double _:
                case float _:
                case decimal _: w.writeByte(3); w.write(Convert.ToDouble(val, CultureInfo.InvariantCulture)); break;
                case string s: w.writeByte(1); w.write(s); break;
                default:
                    if (val is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.UInt64 && !(val is Enum))
                    {
                        w.writeByte(2);
                        w.writeNum(Convert.ToInt64(val, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        w.writeByte(1);
                        w.write(Convert.ToString(val, CultureInfo.InvariantCulture));
                    }
                    break;
            }
        }

        static object readObject(CustomReader r)
        {
            switch (r.readByte())
            {
                case 1: return r.readString();
                case 2: return r.readNum();
                case 3: return r.readDouble();
                case 4: return new DateTime(r.readInt64());
                case 5: return r.readBoolean();
            }
            return null;
        }
    }

    /// <summary>
    /// Key and name of one record, as GetKeyValues returns them.
    /// </summary>
    public class KeyNamePair : TorlatecStreamableEntity
    {
        public const int CLASSID = 2575;

        public int RowId;
        public string Key;
        public string Name;

        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(RowId);
            w.write(Key);
            w.write(Name);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            RowId = (int)r.readNum();
            Key = r.readString();
            Name = r.readString();
        }

        public override string ToString() { return Key; }
    }
}
