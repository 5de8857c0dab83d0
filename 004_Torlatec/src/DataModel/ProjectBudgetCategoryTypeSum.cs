/*
 * Declares three concrete kinds of ProjectBudgetSum with no fields of their own. Each returns its
 * own type from BaseEntityType, so the shared budget-total layout is told apart by type alone.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class ProjectBudgetCategoryTypeSum : ProjectBudgetSum, TorlatecChildEntity {
        #region TorlatecChildEntity Members

        public Type BaseEntityType() {
            return typeof(ProjectBudgetCategoryTypeSum);
        }
        #endregion
    }

    public class ProjectBudgetCategorySum : ProjectBudgetSum, TorlatecChildEntity {
       #region TorlatecChildEntity Members

        public Type BaseEntityType() {
            return typeof(ProjectBudgetCategorySum);
        }
        #endregion
    }

    public class ProjectBudgetPivot : ProjectBudgetSum, TorlatecChildEntity {
        #region TorlatecChildEntity Members

        public Type BaseEntityType() {
            return typeof(ProjectBudgetPivot);
        }

        #endregion
    }
 }
