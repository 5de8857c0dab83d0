// Stand-in for the chart-of-accounts entities of the outside library Foretagsplatsen.Api2, written
// from their callers in Cyvevia.Utils.Foretagsplatsen.Communication.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Foretagsplatsen.Api2.Entities.Accounts
{
    public interface IChartOfAccountChild
    {
        string id { get; set; }
    }

    public interface IAccountGroup : IChartOfAccountChild
    {
        string name { get; set; }
    }

    public class AccountGroup : IAccountGroup
    {
        public string id { get; set; }

        public string name { get; set; }

        public List<IChartOfAccountChild> children { get; set; } = new List<IChartOfAccountChild>();

        public string type => "AccountGroup";
    }

    /// <summary>
    /// A group the service knows by its key, such as NetSales; its children are references to
    /// nodes of the chart.
    /// </summary>
    public class KnownGroup : IAccountGroup
    {
        public string id { get; set; }

        public string name { get; set; }

        public List<IChartOfAccountChild> children { get; set; } = new List<IChartOfAccountChild>();

        public string type => "SubSetAccountGroup";
    }

    public class AccountIntervalGroup : IChartOfAccountChild
    {
        public string id { get; set; }

        public List<AccountNumberInterval> intervals { get; set; } = new List<AccountNumberInterval>();

        public string type => "AccountIntervalGroup";
    }

    public class AccountListGroup : IChartOfAccountChild
    {
        public string id { get; set; }

        public List<string> accounts { get; set; }

        public string type => "AccountListGroup";
    }

    public class AccountNumberInterval
    {
        public string start { get; set; }

        public string end { get; set; }
    }

    public class ChartOfAccounts
    {
        public string id { get; set; }

        public string name { get; set; }

        public string language { get; set; }

        public List<IChartOfAccountChild> children { get; set; } = new List<IChartOfAccountChild>();

        public KnownGroupDictionary knownGroups { get; set; } = new KnownGroupDictionary();
    }

    /// <summary>
    /// The known groups of a chart, one property each; the key of a group is its property name,
    /// in any case ("NetSales" or "netSales").
    /// </summary>
    public class KnownGroupDictionary
    {
        public IAccountGroup accountsReceivables { get; set; } = new KnownGroup();

        public IAccountGroup administrativeExpenses { get; set; } = new KnownGroup();

        public IAccountGroup allocationsAndProvisions { get; set; } = new KnownGroup();

        public IAccountGroup appropriations { get; set; } = new KnownGroup();

        public IAccountGroup assets { get; set; } = new KnownGroup();

        public IAccountGroup bankOverdraft { get; set; } = new KnownGroup();

        public IAccountGroup costs { get; set; } = new KnownGroup();

        public IAccountGroup costsForEmployees { get; set; } = new KnownGroup();

        public IAccountGroup costsOfPremisesAndProperty { get; set; } = new KnownGroup();

        public IAccountGroup currentAssets { get; set; } = new KnownGroup();

        public IAccountGroup currentInvestmentsAndLiquidFunds { get; set; } = new KnownGroup();

        public IAccountGroup currentLiabilities { get; set; } = new KnownGroup();

        public IAccountGroup deprecationsAccordingToPlan { get; set; } = new KnownGroup();

        public IAccountGroup equityCapital { get; set; } = new KnownGroup();

        public IAccountGroup extraordinaryIncomeAndExpenses { get; set; } = new KnownGroup();

        public IAccountGroup financialAssets { get; set; } = new KnownGroup();

        public IAccountGroup financialCosts { get; set; } = new KnownGroup();

        public IAccountGroup financialIncome { get; set; } = new KnownGroup();

        public IAccountGroup fixedAssets { get; set; } = new KnownGroup();

        public IAccountGroup goodsForResale { get; set; } = new KnownGroup();

        public IAccountGroup impairmentsAndWriteBack { get; set; } = new KnownGroup();

        public IAccountGroup income { get; set; } = new KnownGroup();

        public IAccountGroup intangibleFixedAssets { get; set; } = new KnownGroup();

        public IAccountGroup inventory { get; set; } = new KnownGroup();

        public IAccountGroup itemsAffectingComparability { get; set; } = new KnownGroup();

        public IAccountGroup landsAndBuildings { get; set; } = new KnownGroup();

        public IAccountGroup liabilities { get; set; } = new KnownGroup();

        public IAccountGroup longTermLiabilities { get; set; } = new KnownGroup();

        public IAccountGroup machineryAndEquipment { get; set; } = new KnownGroup();

        public IAccountGroup netSales { get; set; } = new KnownGroup();

        public IAccountGroup nonCurrentLiabilities { get; set; } = new KnownGroup();

        public IAccountGroup nonRestrictedEquityCapital { get; set; } = new KnownGroup();

        public IAccountGroup operatingExpenses { get; set; } = new KnownGroup();

        public IAccountGroup otherCostsForEmployees { get; set; } = new KnownGroup();

        public IAccountGroup otherCurrentReceivables { get; set; } = new KnownGroup();

        public IAccountGroup otherOperatingExpenses { get; set; } = new KnownGroup();

        public IAccountGroup otherOperatingIncome { get; set; } = new KnownGroup();

        public IAccountGroup profitEntryAccounts { get; set; } = new KnownGroup();

        public IAccountGroup purchaseOfGoodsAndEquipment { get; set; } = new KnownGroup();

        public IAccountGroup rawMaterial { get; set; } = new KnownGroup();

        public IAccountGroup restrictedEquityCapital { get; set; } = new KnownGroup();

        public IAccountGroup salariesSocialBenefitsEtc { get; set; } = new KnownGroup();

        public IAccountGroup sellingExpenses { get; set; } = new KnownGroup();

        public IAccountGroup taxes { get; set; } = new KnownGroup();

        public IAccountGroup untaxedReserves { get; set; } = new KnownGroup();

        public void setKnownGroup(string key, IAccountGroup group)
        {
            Property(key)?.SetValue(this, group);
        }

        /// <summary>
        /// Null for a key that names no known group.
        /// </summary>
        public IAccountGroup getKnownGroup(string key)
        {
            return (IAccountGroup)Property(key)?.GetValue(this);
        }

        private PropertyInfo Property(string key)
        {
            PropertyInfo property = string.IsNullOrEmpty(key) ? null : GetType().GetProperty(key,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null && property.PropertyType == typeof(IAccountGroup) ? property : null;
        }
    }
}
