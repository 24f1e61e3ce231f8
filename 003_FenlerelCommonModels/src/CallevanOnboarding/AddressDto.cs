/*
 * A class with no members, so its instances carry no data.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class AddressDto
    {
    }
}
