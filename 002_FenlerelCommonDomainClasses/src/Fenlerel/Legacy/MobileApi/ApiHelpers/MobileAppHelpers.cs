/*
 * Implements IMobileAppHelpers but declares no members of its own.
 */
using Fenlerel.Legacy.MobileApi.ApiHelpers.Interfaces;

namespace Fenlerel.Legacy.MobileApi.ApiHelpers
{
    public class MobileAppHelpers : IMobileAppHelpers
    {

    }
}
