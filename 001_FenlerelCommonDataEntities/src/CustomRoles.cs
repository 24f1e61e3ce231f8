/*
 * Role names kept as string constants, so role checks share one spelling.
 */
namespace Fenlerel.Common.DataEntities
{
    public static class CustomRoles
    {
        public const string Admin = "Admin";
        public const string User = "User";
        public const string Customer = "Customer";
    }
}
