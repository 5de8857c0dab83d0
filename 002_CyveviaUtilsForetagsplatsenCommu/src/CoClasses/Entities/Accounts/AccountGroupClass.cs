/*
 * COM-visible class holding a group's Name and Id. ClassInterfaceType.None exposes it only through
 * IAccountGroup, and the fixed Guid is its class ID.
 */
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts
{
    using System.Runtime.InteropServices;


    [ComVisible(true)]
    [Guid("3eabf0ee-e418-480d-a366-17bff89c4d42")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AccountGroupClass : IAccountGroup
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }
}
