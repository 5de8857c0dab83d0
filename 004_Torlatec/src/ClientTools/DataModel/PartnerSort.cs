/*
 * Orders Partner objects by ascending _Pid through both comparer interfaces; each Compare returns
 * x's id minus y's, so a negative result sorts x first.
 */
using Torlatec.API.System;
using Torlatec.Common;
using Torlatec.DataModel;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Torlatec.ClientTools.DataModel
{
    public class PartnerSort : System.Collections.IComparer, IComparer<Partner>
    {
        public int Compare(object x, object y)
        {
            return ((Partner)x)._Pid - ((Partner)y)._Pid;
        }

        public int Compare(Partner x, Partner y)
        {
            return x._Pid - y._Pid;
        }
    }
}
