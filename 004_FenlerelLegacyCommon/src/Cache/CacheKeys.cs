/*
 * Holds fixed string keys that name the cached venue, popular-venue and tag entries.
 */
namespace Fenlerel.Legacy.Common.Cache
{
    public static class CacheKeys
    {
        public static readonly string Venues = "_Venues";
        public static readonly string PopularVenues = "_PopularVenues";
        public static readonly string Tags = "_Tags";
    }

    
}
