/*
 * Contract for a service that turns a string into its SHA-256 hash.
 */
namespace Fenlerel.Legacy.Common
{
    public interface ISecurityService
    {
        string GetSha256Hash(string input);
    }
}
