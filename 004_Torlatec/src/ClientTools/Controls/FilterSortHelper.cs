/*
 * Builds the column, filter and sort lists for a table type by reflecting over its public
 * properties. It can add company dimension and variant labels and user-defined fields.
 * GetDisplayProperties is the source the other methods read: it lists each property that may be
 * shown, filtered or sorted, with its label, CLR type, foreign key table and app enum name.
 * GetFilterProperties and GetSortProperties seed the public FilterProperties and SortingProperties
 * lists from the defaults, and callers may then edit those lists. GetPropValuePair, GetFilters and
 * GetPropSort turn the lists into where elements, Filter records and a FilterSorter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.Controls
{
    /// <summary>
    /// GetFilterProperties and GetSortProperties replace the public lists each time they run rather
    /// than appending, so references taken earlier keep the old rows.
    /// </summary>
    public class FilterSortHelper
    {
        /// <summary>
        /// Null until GetFilterProperties runs; GetPropValuePair and GetFilters build it on first
        /// use with NoSQL properties hidden.
        /// </summary>
        public List<FilterProperties> FilterProperties;
        /// <summary>
        /// Built in the constructor with NoSQL properties kept; GetPropValuePair resolves each
        /// filter row against this list, not against a freshly built one.
        /// </summary>
        public List<DisplayProperties> DisplayProperties;
        /// <summary>
        /// Filled by GetSortProperties; when it is null or empty, GetPropSort falls back to the
        /// default sort.
        /// </summary>
        public List<SortingProperties> SortingProperties;
        /// <summary>
        /// Optional; when null, no dimension or variant entries are produced, since their labels
        /// and counts come from the company entity.
        /// </summary>
        private CrudAPI API;
        /// <summary>
        /// Optional user-defined fields, appended to the display list and offered as filter names
        /// by their localized prompt or, without a prompt, by their name.
        /// </summary>
        private TableField[] UserFields;

        /// <summary>
        /// The assignments must stay ahead of the GetDisplayProperties call, which reads TableType,
        /// API and UserFields.
        /// </summary>
        public FilterSortHelper(Type tableType, Filter[] defaultFilters, SortingProperties[] defaultSorting, CrudAPI Api = null, TableField[] userfields = null)
        {
            TableType = tableType;
            DefaultFilters = defaultFilters;
            DefaultSort = defaultSorting;
            this.API = Api;
            this.UserFields = userfields;
            this.DisplayProperties = GetDisplayProperties(false);
        }

        /// <summary>
        /// Resolves each entry's propInfo from TableType by name first, leaving null where no
        /// public property has that name, then returns a sorter over the edited list if it has
        /// rows, else over the default sort, else null.
        /// </summary>
        public FilterSorter GetPropSort()
        {
            if (SortingProperties != null && SortingProperties.Count > 0)
            {
                foreach (var sp in SortingProperties)
                    sp.propInfo = TableType.GetProperty(sp.PropertyName);
            }
            else if (DefaultSort != null)
            {
                foreach (var sp in DefaultSort)
                    sp.propInfo = TableType.GetProperty(sp.PropertyName);

                // The sorter gets a new list, but the SortingProperties objects in it are the
                // DefaultSort array's own.
                return new FilterSorter(DefaultSort.ToList());
            }
            else
                return null;


            return new FilterSorter(SortingProperties);
        }

        private Type TableType;
        private Filter[] DefaultFilters;
        private SortingProperties[] DefaultSort;

        /// <summary>
        /// Converts every filter row with non-blank input into a where element or a parameter. A
        /// row without ParameterType and without a display entry of the same PropertyName is
        /// dropped silently. errorMessages stays null when no row fails, so callers must test it
        /// for null rather than for an empty list.
        /// </summary>
        public List<PropValuePair> GetPropValuePair(out List<string> errorMessages)
        {
            var pvp = new List<PropValuePair>();
            if (FilterProperties == null)
                FilterProperties = GetFilterProperties(true);

            List<string> errMsg = null;
            foreach (var fp in FilterProperties)
            {
                if ((!string.IsNullOrWhiteSpace(fp.UserInput)))
                {
                    if (fp.ParameterType == null)
                    {
                        var dp = DisplayProperties.Where(pn => pn.PropertyName == fp.PropertyName).FirstOrDefault();
                        if (dp != null)
                        {
                            var prop = TableType.GetProperty(dp.PropertyName);
                            PropValuePair genPv;
                            // A display entry with no real property on TableType, such as a user
                            // field, is parsed by its name and the type chosen by
                            // getPropertyTypeFromCustomType; otherwise the PropertyInfo drives
                            // parsing.
                            if (prop == null)
                                genPv = PropValuePair.GenereteWhereElements(dp.PropertyName, dp.PropertyType, fp.UserInput);
                            else
                                genPv = PropValuePair.GenereteWhereElements(prop, fp.UserInput);
                            if (genPv != null)
                            {
                                // For app enum columns the user types labels, and
                                // ConvertEnumToAppEnum swaps them for index numbers; an unknown
                                // label records a message and leaves this row out, while later
                                // rows are still processed.
                                if (dp.EnumName != null)
                                {
                                    var err = ConvertEnumToAppEnum(genPv, dp.EnumName, dp.DisplayName);
                                    if (err != null)
                                    {
                                        if (errMsg == null)
                                            errMsg = new List<string>();
                                        errMsg.Add(err);
                                        continue;
                                    }
                                }
                                pvp.Add(genPv);
                            }
                        }
                    }
                    else
                    {
                        // Rows with a ParameterType become named parameters, not where elements,
                        // and skip the display lookup, so their name need not match any property.
                        var genPv = PropValuePair.GenereteParameter(fp.PropertyName, fp.ParameterType, fp.UserInput);
                        if (genPv != null)
                            pvp.Add(genPv);
                    }
                }
            }

            errorMessages = errMsg;
            return pvp;
        }

        /// <summary>
        /// Emits one Filter per filter row with its name and raw input, keeping rows whose input is
        /// blank or null.
        /// </summary>
        public List<Filter> GetFilters(bool hideNoSQL)
        {
            if (FilterProperties == null)
                FilterProperties = GetFilterProperties(true);

            var filters = new List<Filter>(FilterProperties.Count);
            foreach (var fp in FilterProperties)
            {
                var filter = new Filter { name = fp.PropertyName, value = fp.UserInput };
                filters.Add(filter);
            }

            return filters;
        }

        /// <summary>
        /// Rewrites each OR node's Value and SecundaryValue from a label to its index in the
        /// AppEnums instance held by the static field named enumName; that field must exist, or
        /// GetValue is called on null. Example: if TryIndexOf returns 2 for "Closed", the node
        /// value becomes "2". Returns null on success, or a localized message naming the first
        /// unknown label and the column's display name; nodes converted before that point stay
        /// converted.
        /// </summary>
        string ConvertEnumToAppEnum(PropValuePair propValue, string enumName, string displayName)
        {
            var enumType = typeof(AppEnums);
            var appEnumProp = enumType.GetField(enumName);
            var appEnum = (AppEnums)appEnumProp.GetValue(null);

            foreach (var node in propValue.OrList)
            {
                if (node.Value != null)
                {
                    var oldVal = appEnum.TryIndexOf(node.Value);
                    if (oldVal < 0)
                        return String.Format(Torlatec.ClientTools.Localization.lookup("IllegalValueProperty"), node.Value, displayName);
                    node.Value = NumberConvert.ToString(oldVal);
                }

                if (node.SecundaryValue != null)
                {
                    var newVal = appEnum.TryIndexOf(node.SecundaryValue);
                    if (newVal < 0)
                        return String.Format(Torlatec.ClientTools.Localization.lookup("IllegalValueProperty"), node.SecundaryValue, displayName);
                    node.SecundaryValue = NumberConvert.ToString(newVal);
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds SortingProperties from the default sort, keeping only entries whose property is
        /// in the display list for the given hideNoSQL, in default order and with their Ascending
        /// flag; returns an empty list when there is no default sort.
        /// </summary>
        public List<SortingProperties> GetSortProperties(bool hideNoSQL)
        {
            SortingProperties = new List<SortingProperties>();

            var dispProp = GetDisplayProperties(hideNoSQL);
            if (DefaultSort != null)
            {
                foreach (var sp in DefaultSort)
                {
                    var dp = dispProp.FirstOrDefault(dp1 => dp1.PropertyName == sp.PropertyName);
                    if (dp != null)
                    {
                        // The copies carry only name and direction; the default entries themselves
                        // are not added.
                        var newSp = new SortingProperties(sp.PropertyName);
                        newSp.Ascending = sp.Ascending;
                        sp.propInfo = TableType.GetProperty(sp.PropertyName);
                        SortingProperties.Add(newSp);
                    }
                }

            }
            return SortingProperties;
        }

        /// <summary>
        /// Rebuilds FilterProperties from the default filters. Without defaults it makes one empty
        /// row for the first display entry in display-name order, or else for the first user field
        /// name; with no candidates the list stays empty.
        /// </summary>
        public List<FilterProperties> GetFilterProperties(bool hideNoSQL)
        {
            FilterProperties = new List<FilterProperties>();

            var dispProp = GetDisplayProperties(hideNoSQL);
            List<string> userDefFieldsName;
            if (UserFields != null)
                userDefFieldsName = UserFields.Select(u => (u._Prompt == null ? u._Name : u._Prompt.LocalizePrompt())).ToList();
            else
                userDefFieldsName = new List<string>();
            if (DefaultFilters == null)
            {
                if (dispProp.Count > 0)
                    FilterProperties.Add(new FilterProperties { PropertyName = dispProp[0].PropertyName });
                else if (userDefFieldsName.Count > 0)
                    FilterProperties.Add(new FilterProperties { PropertyName = userDefFieldsName[0] });
            }
            else
            {
                foreach (var df in DefaultFilters)
                {
                    var newFp = new FilterProperties();
                    // Null default values become empty input, so every seeded row has non-null
                    // UserInput.
                    newFp.UserInput = df.value ?? string.Empty;
                    newFp.ParameterType = df.parameterType;
                    if (df.parameterType == null)
                    {
                        // Default filters that name neither a display property nor a user field
                        // label are dropped.
                        var dp = dispProp.FirstOrDefault(p => p.PropertyName == df.name);
                        if (dp != null)
                        {
                            newFp.PropertyName = dp.PropertyName;
                            FilterProperties.Add(newFp);
                        }
                        if (UserFields != null)
                        {
                            var dp1 = userDefFieldsName.FirstOrDefault(p => p == df.name);
                            if (dp1 != null)
                            {
                                newFp.PropertyName = dp1;
                                FilterProperties.Add(newFp);
                            }
                        }
                    }
                    else
                    {
                        // Parameter filters are kept under their own name without checking the
                        // display list.
                        newFp.PropertyName = df.name;
                        FilterProperties.Add(newFp);
                    }
                }
            }

            return FilterProperties;
        }

        /// <summary>
        /// Returns the table type from the first ForeignKeyAttribute on the property, inherited
        /// ones included, or null when there is none.
        /// </summary>
        private Type GetDimensionForiegnKey(PropertyInfo pInfo)
        {
            var ext = pInfo.GetCustomAttributes(typeof(ForeignKeyAttribute), true);
            if (ext.Length > 0)
                return ((ForeignKeyAttribute)ext[0]).ForeignKeyTable;
            return null;
        }

        public List<DisplayProperties> GetDisplayProperties(bool hideNoSQL)
        {
            return GetDisplayProperties(hideNoSQL, false);
        }

        /// <summary>
        /// Builds the list in four passes: public properties with DisplayAttribute (minus
        /// NoSQLAttribute ones when hideNoSQL is set), then dimension properties, then Variant
        /// properties, then user fields not already named. The result is ordered by DisplayName.
        /// </summary>
        public List<DisplayProperties> GetDisplayProperties(bool hideNoSQL, bool setDimensionFkey)
        {
            var pi = TableType.GetProperties();
            var piW = pi.Where(p => p.GetCustomAttributes(typeof(DisplayAttribute), true).Length > 0);

            if (hideNoSQL)
                piW = piW.Where(p => (p.GetCustomAttributes(typeof(NoSQLAttribute), true).Length == 0));

            // pi.Length is only the initial capacity.
            var dispList = new List<DisplayProperties>(pi.Length);

            foreach (var p in piW)
            {
                var name = GetDisplayName(p);
                var dp = new DisplayProperties { PropertyName = p.Name, DisplayName = name, PropertyType = p.PropertyType };
                dispList.Add(dp);
                var fkAttr = p.GetCustomAttributes(typeof(ForeignKeyAttribute), true);
                if (fkAttr.Length > 0)
                    dp.ForeignKey = ((ForeignKeyAttribute)fkAttr[0]).ForeignKeyTable;
                var enumAttr = p.GetCustomAttributes(typeof(AppEnumAttribute), true);
                if (enumAttr.Length > 0)
                    dp.EnumName = ((AppEnumAttribute)enumAttr[0]).EnumName;

            }

            // Dimension properties are labeled by position: the first gets the company's _Dim1
            // label, the second _Dim2, and so on. The counter rises only when an entry is added,
            // so with NumberOfDimensions = 2 and four dimension properties, only the first two
            // appear. Positions past five keep a null DisplayName.
            var dimProp = UtilFunctions.GetDimensionPropertiesInfoFromType(TableType);
            if (dimProp != null && API != null)
            {
                var comp = API.CompanyEntity;
                var dim = 1;
                foreach (var p in dimProp)
                {
                    if (dim <= comp.NumberOfDimensions)
                    {
                        var dp = new DisplayProperties();
                        dp.PropertyType = p.PropertyType;
                        if (dim == 1)
                            dp.DisplayName = comp._Dim1;
                        if (dim == 2)
                            dp.DisplayName = comp._Dim2;
                        if (dim == 3)
                            dp.DisplayName = comp._Dim3;
                        if (dim == 4)
                            dp.DisplayName = comp._Dim4;
                        if (dim == 5)
                            dp.DisplayName = comp._Dim5;
                        // Only the two-argument overload can set the dimension foreign key; the
                        // one-argument overload always passes false.
                        if (setDimensionFkey)
                            dp.ForeignKey = GetDimensionForiegnKey(p);

                        dim++;

                        if (dp.PropertyName == null)
                            dp.PropertyName = p.Name;

                        dispList.Add(dp);
                    }
                }
            }

            // Variant properties are picked by the "Variant" name prefix and always exclude NoSQL
            // properties, whatever hideNoSQL says. They are labeled _Variant1 to _Variant5 by
            // position and capped at NumberOfVariants the same way as dimensions.
            var varProp = pi.Where(p => p.Name.StartsWith("Variant"))
                            .Where(p => (p.GetCustomAttributes(typeof(DisplayAttribute), true).Length > 0))
                            .Where(p => (p.GetCustomAttributes(typeof(NoSQLAttribute), true).Length == 0));

            if (varProp != null && API != null)
            {
                var comp = API.CompanyEntity;
                var vrnt = 1;
                foreach (var p in varProp)
                {
                    if (vrnt <= comp.NumberOfVariants)
                    {
                        var dp = new DisplayProperties();
                        dp.PropertyType = p.PropertyType;
                        if (vrnt == 1)
                            dp.DisplayName = comp._Variant1;
                        if (vrnt == 2)
                            dp.DisplayName = comp._Variant2;
                        if (vrnt == 3)
                            dp.DisplayName = comp._Variant3;
                        if (vrnt == 4)
                            dp.DisplayName = comp._Variant4;
                        if (vrnt == 5)
                            dp.DisplayName = comp._Variant5;
                        vrnt++;
                        if (dp.PropertyName == null)
                            dp.PropertyName = p.Name;

                        dispList.Add(dp);
                    }
                }
            }

            if (UserFields != null)
            {
                foreach (var p in UserFields)
                {
                    // A user field whose _Name already matches an entry from any earlier pass is
                    // skipped, so table properties win over user fields of the same name.
                    var property = dispList.Where(d => d.PropertyName == p._Name).FirstOrDefault();
                    if (property == null)
                    {
                        var dp = new DisplayProperties { PropertyName = p._Name, DisplayName = p._Prompt == null ? p._Name : p._Prompt.LocalizePrompt(), PropertyType = getPropertyTypeFromCustomType(p._FieldType) };
                        dispList.Add(dp);
                    }
                }
            }
            // OrderBy is stable, so entries with equal labels keep the order of the passes above.
            return dispList.OrderBy(x => x.DisplayName).ToList();
        }

        /// <summary>
        /// Maps a user field type to the CLR type used to parse filter input; unknown codes fall
        /// back to string, and Money maps to double.
        /// </summary>
        public Type getPropertyTypeFromCustomType(CustomTypeCode cs)
        {
            Type retrnType = typeof(string);
            switch (cs)
            {
                case CustomTypeCode.Boolean:
                    retrnType = typeof(bool);
                    break;
                case CustomTypeCode.Date:
                    retrnType = typeof(DateTime);
                    break;
                case CustomTypeCode.DateTime:
                    retrnType = typeof(DateTime);
                    break;
                case CustomTypeCode.Double:
                    retrnType = typeof(double);
                    break;
                case CustomTypeCode.Enum:
                    // Enum fields get the abstract System.Enum type, not a concrete enum type.
                    retrnType = typeof(Enum);
                    break;
                case CustomTypeCode.Integer:
                    retrnType = typeof(int);
                    break;
                case CustomTypeCode.Money:
                    retrnType = typeof(double);
                    break;
                case CustomTypeCode.Single:
                    retrnType = typeof(float);
                    break;
                case CustomTypeCode.String:
                    retrnType = typeof(string);
                    break;
            }
            return retrnType;
        }



        /// <summary>
        /// Resolves a label from DisplayAttribute. It returns the property name when the attribute
        /// is absent, and its Name when it has no ResourceType. Otherwise it returns the value of
        /// the static property on ResourceType named Name, falling back to Name when no such
        /// property exists.
        /// </summary>
        public static string GetDisplayName(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
                return null;

            var dispArr = propertyInfo.GetCustomAttributes(typeof(DisplayAttribute), true);
            if (dispArr.Length == 0)
            {
                return propertyInfo.Name;
            }

            var disp = (DisplayAttribute)dispArr[0];


            if (disp.ResourceType == null)
            {
                return disp.Name;
            }
            else
            {
                // The resource property is read as static, so the 0 passed to GetValue as target
                // below is ignored.
                var prop = disp.ResourceType.GetProperty(disp.Name);
                if (prop == null)
                    return disp.Name;
                else
                    return prop.GetValue(0, null).ToString();
            }
        }
    }
}
