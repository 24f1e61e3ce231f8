// Stand-in for FFImageLoading (not served here): the type of the entries in SvgCachedImage.Transformations.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
