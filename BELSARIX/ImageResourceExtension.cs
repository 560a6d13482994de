using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX
{
    /// <summary>
    /// An image embedded in this assembly, by its resource name: {local:ImageResource BELSARIX.Images.x.png}.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) => ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
    }
}
