using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.Common.Attributes;
using Torlatec.Common.Utility;
using Torlatec.API.Service;
#if !SILVERLIGHT
#endif
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    #region PrCategory
    public class PrCategoryRevenueFilter : Torlatec.Common.SQLCacheFilter
    {
        public PrCategoryRevenueFilter(Torlatec.Common.SQLCache cache) : base(cache) { }
        public override bool IsValid(object rec)
        {
            var catType = ((PrCategory)rec)._CatType;
            return catType == CategoryType.Revenue || catType == CategoryType.OnAccountInvoicing;
        }
    }
    public class PrCategoryRevenueOnlyFilter : Torlatec.Common.SQLCacheFilter
    {
        public PrCategoryRevenueOnlyFilter(Torlatec.Common.SQLCache cache) : base(cache) { }
        public override bool IsValid(object rec) { return ((PrCategory)rec)._CatType == CategoryType.Revenue; }
    }
    public class PrCategoryCostFilter : Torlatec.Common.SQLCacheFilter
    {
        public PrCategoryCostFilter(Torlatec.Common.SQLCache cache) : base(cache) { }
        public override bool IsValid(object rec)
        {
            var catType = ((PrCategory)rec)._CatType;
            return catType != CategoryType.Revenue && catType != CategoryType.OnAccountInvoicing && catType != 0;
        }
    }
    public class PrCategoryRegulationFilter : Torlatec.Common.SQLCacheFilter
    {
        public PrCategoryRegulationFilter(Torlatec.Common.SQLCache cache) : base(cache) { }
        public override bool IsValid(object rec) { return ((PrCategory)rec)._CatType == CategoryType.Adjustment; }
    }
    #endregion
}
