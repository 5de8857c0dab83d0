using System;

namespace Torlatec.Common
{
    /// <summary>
    /// Thrown when a record is read in a layout version that its class does not know.
    /// </summary>
    public class VersionException : Exception
    {
        public readonly int Version;

        public VersionException(object entity, int Version)
            : base(string.Format("{0} cannot read version {1}", entity?.GetType().Name, Version))
        {
            this.Version = Version;
        }

        public static void Exit(object entity, int Version)
        {
            throw new VersionException(entity, Version);
        }
    }
}
