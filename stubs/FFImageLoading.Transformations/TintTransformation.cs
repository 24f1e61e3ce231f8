// Stand-in for FFImageLoading.Transformations (not served here): the tint a SvgCachedImage would apply (HomePage
// category icons). The settings are kept; nothing is drawn.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public bool EnableSolidColor { get; set; }
        public string HexColor { get; set; }
    }
}
