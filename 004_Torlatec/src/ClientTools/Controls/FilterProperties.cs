/*
 * A streamable filter entry holding a property name, the user's filter input and a parameter type,
 * written and read as three strings in a fixed order.
 */
using System;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.Controls
{
    public class FilterProperties : TorlatecStreamableEntity
    {
        [Display(Name = "PropertyName", ResourceType = typeof(FilterPropertiesText))]
        public string PropertyName { get; set; }
        [Display(Name = "UserInput", ResourceType = typeof(FilterPropertiesText))]
        public string UserInput { get; set; }
        public Type ParameterType;

        /// <summary>
        /// Reads the fields in the order saveFields writes them. A null type string leaves
        /// ParameterType null, and Type.GetType also yields null when the name can't be resolved.
        /// SavedWithVersion is not checked here.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            PropertyName = r.readString();
            UserInput = r.readString();
            var typeStr = r.readString();
            ParameterType = typeStr != null ? Type.GetType(typeStr) : null;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Torlatec.DataModel.Streaming.writeString(PropertyName, w);
            Torlatec.DataModel.Streaming.writeString(UserInput, w);
            Torlatec.DataModel.Streaming.writeString(ParameterType != null ? ParameterType.Name : string.Empty, w);
        }

        /// <summary>
        /// Returns 1 whatever ClientAPIVersion is passed.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 5211; //CWFilterProperties;
        }
    }
}
