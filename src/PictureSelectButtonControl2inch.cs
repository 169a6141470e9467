namespace client
{
    /// <summary>
    /// The picture slot of BackgroundSelectorWindow2inch; the 2-inch cropper writes 64x64
    /// thumbnails too, so it shows them as PictureSelectButtonControl does.
    /// </summary>
    public class PictureSelectButtonControl2inch : PictureSelectButtonControl
    {
    }
}
