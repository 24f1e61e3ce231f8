// Stand-in for FFImageLoading.Svg.Forms (not served here): an SVG image view that keeps its source and the
// transformations the XAML lists. Nothing is downloaded or drawn.
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(SvgCachedImage), null,
                defaultValueCreator: bindable => new List<ITransformation>());

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
    }
}
