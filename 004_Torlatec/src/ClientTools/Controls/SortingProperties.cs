/*
 * A streamable sort key made of a property name and an Ascending flag, which FilterSorter consumes
 * together with a PropertyInfo set outside this class.
 */
using System.Reflection;
using Torlatec.ClientTools;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.Controls
{
    public class SortingProperties : TorlatecStreamableEntity
    {
        /// <summary>
        /// This field is not saved or loaded and must be set separately; FilterSorter ignores
        /// entries where it is null.
        /// </summary>
        public PropertyInfo propInfo;

        public SortingProperties() { }

        /// <summary>
        /// New keys sort ascending by default.
        /// </summary>
        public SortingProperties(string propName)
        {
            PropertyName = propName;
            Ascending = true;
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 152; //TorlatecClassId.CWSortingProperties;
        }

        /// <summary>
        /// Only version 1 is accepted, and any other saved version goes to VersionException.Exit.
        /// Fields are read in the order saveFields writes them: the name first, then the Ascending
        /// flag; the two methods must stay in step.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            PropertyName = r.readString();
            Ascending = r.readBoolean();
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Torlatec.DataModel.Streaming.writeString(PropertyName, w);
            w.write(Ascending);
        }

        [Display(Name = "PropertyName", ResourceType = typeof(FilterPropertiesText))]
        public string PropertyName { get; set; }
        [Display(Name = "Ascending", ResourceType = typeof(FilterPropertiesText))]
        public bool Ascending { get; set; }
    }
}
