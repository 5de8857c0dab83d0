/*
 * COM-visible holder of a known group's Id and Name, exposed only through IKnownGroup because
 * ClassInterfaceType.None generates no class interface.
 */
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("a2d09da5-fa64-43d2-aff8-afd49584f73a")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KnownGroupClass : IKnownGroup
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
