/*
 * Marks a debtor account with type code 1, which Contact uses to read a linked account as a Debtor
 * key.
 */
using System;
using Newtonsoft.Json;

namespace Torlatec.DataModel
{
    public class Debtor : DCAccount, Torlatec.Common.IdKey
    {
        public const int CLASSID = 50;
        public override byte __DCType()
        {
            return 1;
        }

        public Type BaseEntityType()
        {
            return typeof(Debtor);
        }
    }
}
