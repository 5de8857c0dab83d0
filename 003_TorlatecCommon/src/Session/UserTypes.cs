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
}
