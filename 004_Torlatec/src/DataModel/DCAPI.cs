/*
 * Declares five order entity classes on the shared DCOrder base, each fixing three values: a
 * CLASSID constant, the byte returned by its __DCType override, and the master type returned by
 * GetMaster. BaseEntityType returns the class's own type, so a caller holding any instance can
 * recover its concrete class.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;

namespace Torlatec.DataModel
{
    public class ProjectInvoiceProposal : DCOrder, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public const int CLASSID = 203;
        /// <summary>
        /// The five classes return distinct bytes here: 6, 4, 3, 2 and 1. No class in this file
        /// returns 5.
        /// </summary>
        public override byte __DCType() { return 6; }
        public System.Type BaseEntityType() { return typeof(ProjectInvoiceProposal); }
        /// <summary>
        /// Project is the master here, while the other classes use InvItem, Debtor or Creditor.
        /// </summary>
        public System.Type GetMaster() { return typeof(Torlatec.DataModel.Project); }
    }

    public class ProductionOrder : DCOrder, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public const int CLASSID = 205;
        public override byte __DCType() { return 4; }
        public System.Type BaseEntityType() { return typeof(ProductionOrder); }
        public System.Type GetMaster() { return typeof(Torlatec.DataModel.InvItem); }
    }

    public class DebtorOffer : DCOrder, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public const int CLASSID = 73;
        public override byte __DCType() { return 3; }
        public System.Type BaseEntityType() { return typeof(DebtorOffer); }
        public System.Type GetMaster() { return typeof(Debtor); }
    }

    public class CreditorOrder : DCOrder, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public const int CLASSID = 72;
        public override byte __DCType() { return 2; }
        public System.Type BaseEntityType() { return typeof(CreditorOrder); }
        public System.Type GetMaster() { return typeof(Creditor); }
    }

    public class DebtorOrder : DCOrder, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public const int CLASSID = 71;
        public override byte __DCType() { return 1; }
        public System.Type BaseEntityType() { return typeof(DebtorOrder); }
        /// <summary>
        /// DebtorOrder and DebtorOffer share Debtor as master, so GetMaster alone cannot tell them
        /// apart. CLASSID and __DCType can.
        /// </summary>
        public System.Type GetMaster() { return typeof(Debtor); }
    }
}
