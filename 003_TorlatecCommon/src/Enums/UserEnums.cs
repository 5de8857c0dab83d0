using System;

namespace Torlatec.Common.User
{
    /// <summary>
    /// Rights of a user on a company, as a bit field.
    /// </summary>
    [Flags]
    public enum CompanyPermissions : long
    {
    }

    /// <summary>
    /// Areas of a company that rights are given for.
    /// </summary>
    public enum CompanyTasks
    {
    }
}
