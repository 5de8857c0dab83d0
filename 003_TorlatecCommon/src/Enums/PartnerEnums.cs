/*
 * Declares byte-based enums for partner, subscription, company and user data. None defines
 * members, so each value is cast in, and the default is 0.
 */
namespace Torlatec.Common
{
    public enum SubscriptionProduct : byte
    {
    }

    public enum SubscriptionPackage : byte
    {
    }

    public enum ChargeTypeNames : byte
    {
    }

    public enum ERPSystem : byte
    {
    }

    public enum CompanyType : byte
    {
    }

    public enum ContactFrom : byte
    {
    }

    public enum PartnerRegion : byte
    {
    }

    public enum UserType : byte
    {
    }

    public enum CompanyNumberType : byte
    {
    }
}
