namespace Torlatec.Common.User
{
    /// <summary>
    /// Kind of client a user logs in with.
    /// </summary>
    public enum LoginType : byte
    {
        API,
        Windows,
        Web,
        Mobile,
    }

    /// <summary>
    /// Change of the session that a client is told about.
    /// </summary>
    public enum UserNotificationType
    {
        LoggedOut,
    }

    /// <summary>
    /// Reads the rights of a user on a company, which hold four bits of permission for each task:
    /// task 0 in the lowest bits, task 1 in the next four, and so on.
    /// </summary>
    public static class AccessLevel
    {
        public static CompanyPermissions Get(long Rights, CompanyTasks Task)
        {
            return (CompanyPermissions)((Rights >> ((int)Task << 2)) & 0xF);
        }
    }
}
