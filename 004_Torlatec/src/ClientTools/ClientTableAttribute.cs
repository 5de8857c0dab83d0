using System;

namespace Torlatec.ClientTools
{
    /// <summary>
    /// Marks a client table class. LabelKey is the Localization key of its title; the Can… flags
    /// say what a grid may do with its rows, and Backup whether the table goes into a backup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ClientTableAttribute : Attribute
    {
        public string LabelKey { get; set; }
        public bool CanInsert { get; set; } = true;
        public bool CanUpdate { get; set; } = true;
        public bool CanDelete { get; set; } = true;
        public bool Backup { get; set; } = true;
    }
}
