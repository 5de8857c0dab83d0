/*
 * Three identical bindable wrappers over the dimension records GLDimType3, GLDimType4 and
 * GLDimType5. Each exposes the base _Dim, _Name and _Blocked fields as properties that raise
 * PropertyChanged on every set, including sets that do not change the value. The dimension code is
 * the required key of at most 10 characters, and the name is at most 30 characters. Labels come
 * from GLDimTypeText, except Blocked, which uses GLTableText. Any change to one class has to be
 * repeated in the other two to keep them consistent.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.API.System;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.DataModel;
using Torlatec.API.Service;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey="Dimensions")]
    public class GLDimType3Client : GLDimType3, INotifyPropertyChanged
    {
        /// <summary>
        /// The key and length rules on this property are repeated unchanged on Dimension in
        /// GLDimType4Client and GLDimType5Client.
        /// </summary>
        [Required,Key,StringLength(10),Display(ResourceType = typeof(GLDimTypeText), Name="Dimension")]
        public string Dimension { get { return _Dim; } set { _Dim = value; NotifyPropertyChanged("Dimension"); } }
        [StringLength(30),Display(ResourceType = typeof(GLDimTypeText), Name="Name")]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        [Display(ResourceType = typeof(GLTableText), Name="Blocked")]
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }
/// <summary>
/// The event is declared in each class separately, so listeners on one dimension type are
/// independent of the other types.
/// </summary>
public event  PropertyChangedEventHandler PropertyChanged;
public void NotifyPropertyChanged(string propertyName) {
 PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

    }

    /// <summary>
    /// Same members and rules as GLDimType3Client, applied to the GLDimType4 base fields.
    /// </summary>
    [ClientTable(LabelKey="Dimensions")]
    public class GLDimType4Client : GLDimType4, INotifyPropertyChanged
    {
        [Required,Key,StringLength(10),Display(ResourceType = typeof(GLDimTypeText), Name="Dimension")]
        public string Dimension { get { return _Dim; } set { _Dim = value; NotifyPropertyChanged("Dimension"); } }
        [StringLength(30),Display(ResourceType = typeof(GLDimTypeText), Name="Name")]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        [Display(ResourceType = typeof(GLTableText), Name="Blocked")]
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }
public event  PropertyChangedEventHandler PropertyChanged;
public void NotifyPropertyChanged(string propertyName) {
 PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

    }

    /// <summary>
    /// Same members and rules as GLDimType3Client, applied to the GLDimType5 base fields.
    /// </summary>
    [ClientTable(LabelKey="Dimensions")]
    public class GLDimType5Client : GLDimType5, INotifyPropertyChanged
    {
        [Required,Key,StringLength(10),Display(ResourceType = typeof(GLDimTypeText), Name="Dimension")]
        public string Dimension { get { return _Dim; } set { _Dim = value; NotifyPropertyChanged("Dimension"); } }
        [StringLength(30),Display(ResourceType = typeof(GLDimTypeText), Name="Name")]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        [Display(ResourceType = typeof(GLTableText), Name="Blocked")]
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }
public event  PropertyChangedEventHandler PropertyChanged;
public void NotifyPropertyChanged(string propertyName) {
 PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

    }
}
