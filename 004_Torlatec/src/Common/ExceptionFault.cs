using System.Runtime.Serialization;

namespace Torlatec.Common
{
    /// <summary>
    /// Fault the service sends when a call fails on the server.
    /// </summary>
    [DataContract(Name = "ExceptionFault", Namespace = "u5://torlatec.example/2013/05/")]
    public class ExceptionFault
    {
        [DataMember]
        public string Message;
    }
}
