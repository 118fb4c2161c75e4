// Stand-in for Unity IAP's IAPSecurityException (UnityEngine.Purchasing.Security): thrown for a receipt that does not validate.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }
}
