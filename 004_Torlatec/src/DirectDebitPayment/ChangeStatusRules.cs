using System.Linq;
using Torlatec.Common;

namespace Torlatec.DirectDebitPayment
{
    /// <summary>
    /// Status changes the SEPA and Iceland helpers allow: None unless already None, Resend from a
    /// failed or informational state, OnHold from those and None, and a stop only for a sent payment.
    /// </summary>
    internal static class ChangeStatusRules
    {
        static readonly PaymentStatusLevel[] resendFrom = { PaymentStatusLevel.Unsubscribed, PaymentStatusLevel.Rejected, PaymentStatusLevel.Reversed, PaymentStatusLevel.Error, PaymentStatusLevel.Information };

        public static string Validate(PaymentStatusLevel current, PaymentStatusLevel changeTo)
        {
            bool allowed;
            switch (changeTo)
            {
                case PaymentStatusLevel.None: allowed = current != PaymentStatusLevel.None; break;
                case PaymentStatusLevel.Resend: allowed = resendFrom.Contains(current); break;
                case PaymentStatusLevel.OnHold: allowed = current == PaymentStatusLevel.None || resendFrom.Contains(current); break;
                case PaymentStatusLevel.StopPayment: allowed = current == PaymentStatusLevel.FileSent; break;
                default: allowed = true; break;
            }
            return allowed ? string.Empty : string.Format("Change status from '{0}' -> '{1}' not possible.", current, changeTo);
        }
    }
}
