/*
 * Request outcome codes where only Success is positive and Failed is negative.
 */
namespace Fenlerel.Legacy.Common
{
    public enum RequestState
    {
        Failed = -1,
        NotAuth = 0,
        Success = 1
    }
}
