/*
 * Presents a read-only summary row per asset. The stored primo and movement amounts are whole
 * hundredths scaled to decimals, the post type becomes its enum label, and the asset and company
 * are resolved through client caches for display and reporting.
 */
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "FAMTransSum", Backup = false, CanInsert = false, CanUpdate = false)]
    public class FAMTransSumClient : FAMTransSum
    {
        [ForeignKey(ForeignKeyTable = typeof(FAM))]
        [Display(Name = "Asset", ResourceType = typeof(FamText))]
        public string Asset { get { return _Asset; } }
        [Display(Name = "AssetName", ResourceType = typeof(FamText))]
        [NoSQL]
        public string AssetName { get { return ClientHelper.GetName(_CompanyId, typeof(FAM), _Asset); } }
        [AppEnum(EnumName = "FAMTransCodes")]
        [Display(Name = "AssetPostType", ResourceType = typeof(GLDailyJournalLineText))]
        public string AssetPostType { get { return AppEnums.FAMTransCodes.ToString((int)_AssetPostType); } }
        [Display(Name = "Primo", ResourceType = typeof(GLDailyJournalText))]
        public double Primo { get { return _Primo / 100d; } }
        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return _Amount / 100d; } }
        [Display(Name = "NewBalance", ResourceType = typeof(GLTableText))]
        public double Sum { get { return ((_Primo + _Amount) / 100d); } }

        [Reporting]
        public FamClient AssetRef
        {
            get
            {
                return ClientHelper.GetRefClient<FamClient>(_CompanyId, typeof(FAM), _Asset);
            }
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
