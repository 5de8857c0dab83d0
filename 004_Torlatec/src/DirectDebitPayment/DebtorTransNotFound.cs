/*
 * Carries one debtor transaction as five independent settable values: an int mandate, a DCAccount
 * string, a payment date, a double amount and a text. Each property only reads and writes its
 * backing field, with no checks, defaults or change notification.
 */
using System;

namespace Torlatec.DirectDebitPayment
{
    public class DebtorTransNotFound
    {
        private int _Mandate;
        public int Mandate
        {
            get { return _Mandate; }
            set { _Mandate = value; }
        }
        private string _DCAccount;
        public string DCAccount
        {
            get { return _DCAccount; }
            set { _DCAccount = value; }
        }
        private DateTime _PaymentDate;
        public DateTime PaymentDate
        {
            get { return _PaymentDate; }
            set { _PaymentDate = value; }
        }
        private double _Amount;
        public double Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }
        private string _Text;
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
    }
}
