// Stand-in for Plugin.FacebookClient (not served here): FacebookService.cs imports
// Plugin.FacebookClient.Abstractions and uses nothing from it, so the namespace only needs to exist.
namespace Plugin.FacebookClient.Abstractions
{
    internal static class NamespacePlaceholder
    {
    }
}
