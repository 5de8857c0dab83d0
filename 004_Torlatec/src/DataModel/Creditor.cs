/*
 * Marks a creditor account with type code 2, which Contact uses to read a linked account as a
 * Creditor key.
 */
using System;
using Newtonsoft.Json;

namespace Torlatec.DataModel
{
    public class Creditor : DCAccount, Torlatec.Common.IdKey
    {
        public const int CLASSID = 51;
        public override byte __DCType()
        {
            return 2;
        }

        public Type BaseEntityType()
        {
            return typeof(Creditor);
        }
    }
}
