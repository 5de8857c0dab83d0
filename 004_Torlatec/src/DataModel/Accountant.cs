/*
 * Accountant is the Partner subtype whose discriminator is 1, so Partner.ClassId gives 303 + 1 =
 * 304, matching CLASSID, and BaseEntityType names Accountant for cache lookups.
 */
using System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.DataModel
{
    public class Accountant : Partner, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public const int CLASSID = 304;
        public override byte __PType() { return (byte)0x01; }
     
        public Type BaseEntityType() { return typeof(Accountant); }
    }
}
