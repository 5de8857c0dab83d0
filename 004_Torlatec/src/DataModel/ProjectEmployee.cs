/*
 * Holds one link between a project and an employee and streams it as version 1: project, employee
 * and comment as three strings, read back in that order. It has no row id, so equality is by
 * reference.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// An employee assigned to a project, with a comment.
    /// </summary>
    public class ProjectEmployee : TorlatecBaseEntity
    {
        public const int CLASSID = 269;

        int _CompanyId;
        public string _Project;
        public string _Employee;
        public string _Comment;

        /// <summary>
        /// The company id is write-once: once it is nonzero, later sets are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(ProjectEmployee); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_Project);
            w.write(_Employee);
            w.write(_Comment);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is known; any other version exits before a field is read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Project = r.readString();
            _Employee = r.readString();
            _Comment = r.readString();
        }
    }
}
