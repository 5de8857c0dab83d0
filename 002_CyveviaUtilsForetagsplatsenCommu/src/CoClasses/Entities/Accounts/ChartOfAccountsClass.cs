/*
 * Builds an API chart of accounts for COM callers. The constructor creates an empty
 * ChartOfAccounts and names its known groups, then the Add methods grow a tree of account groups,
 * interval groups and number intervals under its root children. Two dictionaries index the created
 * groups by Id so later calls can attach children to them, so a group must be added before
 * anything placed under it. ReplaceKnownGroupWithAccountGroup and AddSubSetAccountGroupReference
 * instead search the whole tree by Id and tie a found node to a known group. A missing parent,
 * known group or node gives null or false.
 */
using System.Collections.Generic;
using Foretagsplatsen.Api2.Entities.Accounts;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts
{
    using System.Runtime.InteropServices;
    using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;

    [ComVisible(true)]
    [Guid("9471442b-28ad-4f75-abaf-fea4c0a9e59a")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ChartOfAccountsClass : IChartOfAccounts
    {
        /// <summary>
        /// Every AccountGroup created by AddAccountGroupToRoot or AddAccountGroup, keyed by its Id;
        /// these are the only parents AddAccountGroup and AddAccountIntervalGroup accept, and known
        /// groups are not in it.
        /// </summary>
        private readonly Dictionary<string, AccountGroup> accountGroupMap;
        /// <summary>
        /// Every AccountIntervalGroup created by the two interval-group adders, keyed by Id;
        /// AddAccountNumberInterval looks parents up only here.
        /// </summary>
        private readonly Dictionary<string, AccountIntervalGroup> accountIntervalGroupMap;

        /// <summary>
        /// The API object the tree is built in. Both maps point at nodes of the instance present
        /// when they were added, so assigning a new one leaves them referring to the old tree, and
        /// later nested Add calls place children there.
        /// </summary>
        public ChartOfAccounts ApiChartOfAccounts { get; set; }

        public ChartOfAccountsClass()
        {
            ApiChartOfAccounts = new ChartOfAccounts();
            accountGroupMap = new Dictionary<string, AccountGroup>();
            accountIntervalGroupMap = new Dictionary<string, AccountIntervalGroup>();
            // Runs after ApiChartOfAccounts is assigned because it writes into that object's
            // knownGroups.
            SetGroupNames();
        }

        /// <summary>
        /// Gives each listed known group a display name fetched by resource key through
        /// CommunicatorClass.GetText. It dereferences knownGroups and each group directly, so a new
        /// ChartOfAccounts must already hold every one of them.
        /// </summary>
        private void SetGroupNames()
        {
            ApiChartOfAccounts.knownGroups.accountsReceivables.name =
                CommunicatorClass.GetText("GroupName_AccountsReceivables");

            ApiChartOfAccounts.knownGroups.administrativeExpenses.name =
                CommunicatorClass.GetText("GroupName_AdministrativeExpenses");

            ApiChartOfAccounts.knownGroups.allocationsAndProvisions.name =
                CommunicatorClass.GetText("GroupName_AllocationsAndProvisions");

            ApiChartOfAccounts.knownGroups.appropriations.name =
                CommunicatorClass.GetText("GroupName_Appropriations");

            ApiChartOfAccounts.knownGroups.assets.name =
                CommunicatorClass.GetText("GroupName_Assets");

            ApiChartOfAccounts.knownGroups.bankOverdraft.name =
                CommunicatorClass.GetText("GroupName_BankOverdraft");

            ApiChartOfAccounts.knownGroups.costs.name =
                CommunicatorClass.GetText("GroupName_Costs");

            ApiChartOfAccounts.knownGroups.costsForEmployees.name =
                CommunicatorClass.GetText("GroupName_CostsForEmployees");

            ApiChartOfAccounts.knownGroups.costsOfPremisesAndProperty.name =
                CommunicatorClass.GetText("GroupName_CostsOfPremisesAndProperty");

            ApiChartOfAccounts.knownGroups.currentAssets.name =
                CommunicatorClass.GetText("GroupName_CurrentAssets");

            ApiChartOfAccounts.knownGroups.currentInvestmentsAndLiquidFunds.name =
                CommunicatorClass.GetText("GroupName_CurrentInvestmentsAndLiquidFunds");

            ApiChartOfAccounts.knownGroups.currentLiabilities.name =
                CommunicatorClass.GetText("GroupName_CurrentLiabilities");

            ApiChartOfAccounts.knownGroups.deprecationsAccordingToPlan.name =
                CommunicatorClass.GetText("GroupName_DeprecationsAccordingToPlan");

            ApiChartOfAccounts.knownGroups.equityCapital.name =
                CommunicatorClass.GetText("GroupName_EquityCapital");

            ApiChartOfAccounts.knownGroups.extraordinaryIncomeAndExpenses.name =
                CommunicatorClass.GetText("GroupName_ExtraordinaryIncomeAndExpenses");

            ApiChartOfAccounts.knownGroups.financialAssets.name =
                CommunicatorClass.GetText("GroupName_FinancialAssets");

            ApiChartOfAccounts.knownGroups.financialCosts.name =
                CommunicatorClass.GetText("GroupName_FinancialCosts");

            ApiChartOfAccounts.knownGroups.financialIncome.name =
                CommunicatorClass.GetText("GroupName_FinancialIncome");

            ApiChartOfAccounts.knownGroups.fixedAssets.name =
                CommunicatorClass.GetText("GroupName_FixedAssets");

            ApiChartOfAccounts.knownGroups.goodsForResale.name =
                CommunicatorClass.GetText("GroupName_GoodsForResale");

            ApiChartOfAccounts.knownGroups.impairmentsAndWriteBack.name =
                CommunicatorClass.GetText("GroupName_ImpairmentsAndWriteBack");

            ApiChartOfAccounts.knownGroups.income.name =
                CommunicatorClass.GetText("GroupName_Income");

            ApiChartOfAccounts.knownGroups.intangibleFixedAssets.name =
                CommunicatorClass.GetText("GroupName_IntangibleFixedAssets");

            ApiChartOfAccounts.knownGroups.inventory.name =
                CommunicatorClass.GetText("GroupName_Inventory");

            ApiChartOfAccounts.knownGroups.itemsAffectingComparability.name =
                CommunicatorClass.GetText("GroupName_ItemsAffectingComparability");

            ApiChartOfAccounts.knownGroups.landsAndBuildings.name =
                CommunicatorClass.GetText("GroupName_LandsAndBuildings");

            ApiChartOfAccounts.knownGroups.liabilities.name =
                CommunicatorClass.GetText("GroupName_Liabilities");

            ApiChartOfAccounts.knownGroups.longTermLiabilities.name =
                CommunicatorClass.GetText("GroupName_LongTermLiabilities");

            ApiChartOfAccounts.knownGroups.machineryAndEquipment.name =
                CommunicatorClass.GetText("GroupName_MachineryAndEquipment");

            ApiChartOfAccounts.knownGroups.netSales.name =
                CommunicatorClass.GetText("GroupName_NetSales");

            ApiChartOfAccounts.knownGroups.nonCurrentLiabilities.name =
                CommunicatorClass.GetText("GroupName_NonCurrentLiabilities");

            ApiChartOfAccounts.knownGroups.nonRestrictedEquityCapital.name =
                CommunicatorClass.GetText("GroupName_NonRestrictedEquityCapital");

            ApiChartOfAccounts.knownGroups.operatingExpenses.name =
                CommunicatorClass.GetText("GroupName_OperatingExpenses");

            ApiChartOfAccounts.knownGroups.otherCostsForEmployees.name =
                CommunicatorClass.GetText("GroupName_OtherCostsForEmployees");

            ApiChartOfAccounts.knownGroups.otherCurrentReceivables.name =
                CommunicatorClass.GetText("GroupName_OtherCurrentReceivables");

            ApiChartOfAccounts.knownGroups.otherOperatingExpenses.name =
                CommunicatorClass.GetText("GroupName_OtherOperatingExpenses");

            ApiChartOfAccounts.knownGroups.otherOperatingIncome.name =
                CommunicatorClass.GetText("GroupName_OtherOperatingIncome");

            ApiChartOfAccounts.knownGroups.profitEntryAccounts.name =
                CommunicatorClass.GetText("GroupName_ProfitEntryAccounts");

            ApiChartOfAccounts.knownGroups.purchaseOfGoodsAndEquipment.name =
                CommunicatorClass.GetText("GroupName_PurchaseOfGoodsAndEquipment");

            ApiChartOfAccounts.knownGroups.rawMaterial.name =
                CommunicatorClass.GetText("GroupName_RawMaterial");

            ApiChartOfAccounts.knownGroups.restrictedEquityCapital.name =
                CommunicatorClass.GetText("GroupName_RestrictedEquityCapital");

            ApiChartOfAccounts.knownGroups.salariesSocialBenefitsEtc.name =
                CommunicatorClass.GetText("GroupName_SalariesSocialBenefitsEtc");

            ApiChartOfAccounts.knownGroups.sellingExpenses.name =
                CommunicatorClass.GetText("GroupName_SellingExpenses");

            ApiChartOfAccounts.knownGroups.taxes.name =
                CommunicatorClass.GetText("GroupName_Taxes");

            ApiChartOfAccounts.knownGroups.untaxedReserves.name =
                CommunicatorClass.GetText("GroupName_UntaxedReserves");
        }

        /// <summary>
        /// Name, ChartOfAccountsId and Language keep no state of their own. They read and write
        /// ApiChartOfAccounts fields, so they follow any replacement of that object.
        /// </summary>
        public string Name
        {
            get { return ApiChartOfAccounts.name; }
            set { ApiChartOfAccounts.name = value; }
        }

        public string ChartOfAccountsId
        {
            get { return ApiChartOfAccounts.id; }
            set { ApiChartOfAccounts.id = value; }
        }

        public string Language
        {
            get { return ApiChartOfAccounts.language; }
            set { ApiChartOfAccounts.language = value; }
        }

        /// <summary>
        /// Makes an existing account group in the tree stand for the known group with the given Id.
        /// Returns false when no node has referenceToIChartChild as its id or the node found is not
        /// an API IAccountGroup, such as an interval group.
        /// </summary>
        public bool ReplaceKnownGroupWithAccountGroup(string subSetAccountGroupId, string referenceToIChartChild)
        {
            // Searches the tree under the root children rather than the maps, so a group at any
            // depth qualifies.
            IChartOfAccountChild child = FindChild(ApiChartOfAccounts.children, referenceToIChartChild);
            if (child == null)
                return false;

            // global:: is needed because inside this namespace Foretagsplatsen would bind to
            // Cyvevia.Utils.Foretagsplatsen, and the unqualified IAccountGroup here means the COM
            // interface from the inner using directive.
            var iAccountGroup = child as global::Foretagsplatsen.Api2.Entities.Accounts.IAccountGroup;
            if (iAccountGroup == null)
            {
                return false;

            }

            ApiChartOfAccounts.knownGroups.setKnownGroup(subSetAccountGroupId, iAccountGroup);
            return true;
        }

        /// <summary>
        /// Adds an existing tree node as an extra child of the known group with the given Id and
        /// returns that Id. It returns null when the known group is missing or not a KnownGroup, or
        /// when the node is not found. The node stays under its current parent, so the same object
        /// is then listed in both places. Calling twice with the same pair lists it twice.
        /// </summary>
        public string AddSubSetAccountGroupReference(string subSetAccountGroupId, string referenceToIChartChild)
        {
            global::Foretagsplatsen.Api2.Entities.Accounts.IAccountGroup mappedKnownGroup = ApiChartOfAccounts.knownGroups.getKnownGroup(subSetAccountGroupId);
            if (mappedKnownGroup == null) return null;

            // The lookup yields the API interface; only a KnownGroup has the children list the
            // node joins.
            var knownGroup = mappedKnownGroup as KnownGroup;
            if (knownGroup == null)
            {
                return null;
            }

            IChartOfAccountChild child = FindChild(ApiChartOfAccounts.children, referenceToIChartChild);
            if (child == null)
                return null;
            knownGroup.children.Add(child);
            return subSetAccountGroupId;
        }

        /// <summary>
        /// Depth-first search returning the first node whose id equals id, using exact,
        /// case-sensitive string comparison. Each node is tested before its children, and an
        /// AccountGroup's children are searched before a KnownGroup's. Other node types, such as
        /// interval groups, are tested but not entered. Example: for root [G1{G2}, G3] and id "G3",
        /// G1 is tested, then G2 by recursion, then G3 matches. An empty list or no match gives
        /// null.
        /// </summary>
        private IChartOfAccountChild FindChild(List<IChartOfAccountChild> list, string id)
        {
            foreach (IChartOfAccountChild child in list)
            {
                if (child.id == id)
                {
                    return child;
                }

                IChartOfAccountChild result = null;

                var accountGroup = child as AccountGroup;
                if (accountGroup != null)
                {
                    result = FindChild(accountGroup.children, id);
                }

                if (result != null)
                {
                    return result;
                }

                var knownGroup = child as KnownGroup;
                if (knownGroup != null)
                {
                    result = FindChild(knownGroup.children, id);
                }

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates an API AccountGroup from the COM group's Id and Name and appends it to the root
        /// children. It records the group in accountGroupMap so later calls can use it as a parent,
        /// and returns the Id as the handle for those calls. A null or duplicate Id makes
        /// Dictionary.Add throw.
        /// </summary>
        public string AddAccountGroupToRoot(IAccountGroup accountGroup)
        {
            AccountGroup apiAccountGroup = new global::Foretagsplatsen.Api2.Entities.Accounts.AccountGroup
            {
                id = accountGroup.Id,
                name = accountGroup.Name
            };

            ApiChartOfAccounts.children.Add(apiAccountGroup);
            accountGroupMap.Add(accountGroup.Id, apiAccountGroup);
            return accountGroup.Id;
        }

        /// <summary>
        /// Like AddAccountGroupToRoot, but nests the new group under a group this object created
        /// earlier. Returns null when parentId is not in accountGroupMap, so known groups and
        /// interval groups cannot be parents here. A null parentId makes TryGetValue throw.
        /// </summary>
        public string AddAccountGroup(string parentId, IAccountGroup accountGroup)
        {
            AccountGroup parent;
            accountGroupMap.TryGetValue(parentId, out parent);
            if (parent == null) return null;

            AccountGroup apiAccountGroup = new global::Foretagsplatsen.Api2.Entities.Accounts.AccountGroup
            {
                id = accountGroup.Id,
                name = accountGroup.Name
            };

            parent.children.Add(apiAccountGroup);
            accountGroupMap.Add(accountGroup.Id, apiAccountGroup);

            return accountGroup.Id;
        }

        /// <summary>
        /// Appends an API interval group carrying only the Id to the root and indexes it for
        /// AddAccountNumberInterval. Its map is separate from accountGroupMap, so an interval group
        /// may share an Id with an account group without a clash.
        /// </summary>
        public string AddAccountIntervalGroupToRoot(IAccountIntervalGroup accountIntervalGroup)
        {
            AccountIntervalGroup apiAccountIntervalGroup =
                new global::Foretagsplatsen.Api2.Entities.Accounts.AccountIntervalGroup();

            apiAccountIntervalGroup.id = accountIntervalGroup.Id;

            ApiChartOfAccounts.children.Add(apiAccountIntervalGroup);
            accountIntervalGroupMap.Add(accountIntervalGroup.Id, apiAccountIntervalGroup);

            return accountIntervalGroup.Id;
        }

        /// <summary>
        /// The parent must be an account group from accountGroupMap, never another interval group;
        /// an unknown parentId gives null.
        /// </summary>
        public string AddAccountIntervalGroup(string parentId, IAccountIntervalGroup accountIntervalGroup)
        {
            AccountGroup parent;
            accountGroupMap.TryGetValue(parentId, out parent);
            if (parent == null) return null;

            AccountIntervalGroup apiAccountIntervalGroup = new global::Foretagsplatsen.Api2.Entities.Accounts.AccountIntervalGroup
            {
                id = accountIntervalGroup.Id
            };

            parent.children.Add(apiAccountIntervalGroup);
            accountIntervalGroupMap.Add(accountIntervalGroup.Id, apiAccountIntervalGroup);

            return accountIntervalGroup.Id;
        }

        /// <summary>
        /// Appends a Start/End interval to an interval group this object created and returns
        /// parentId, since the interval has no Id of its own. Example: after AddAccountGroupToRoot
        /// with Id "A" and AddAccountIntervalGroup("A", Id "B"), this call with "B", Start "3000"
        /// and End "3999" returns "B". Passing "A" instead returns null because account groups are
        /// not in accountIntervalGroupMap.
        /// </summary>
        public string AddAccountNumberInterval(string parentId, IAccountNumberInterval accountNumberInterval)
        {
            AccountIntervalGroup parent;
            accountIntervalGroupMap.TryGetValue(parentId, out parent);
            if (parent == null) return null;

            AccountNumberInterval apiAccountNumberInterval = new global::Foretagsplatsen.Api2.Entities.Accounts.AccountNumberInterval();
            apiAccountNumberInterval.start = accountNumberInterval.Start;
            apiAccountNumberInterval.end = accountNumberInterval.End;

            parent.intervals.Add(apiAccountNumberInterval);

            return parentId;
        }
    }
}
