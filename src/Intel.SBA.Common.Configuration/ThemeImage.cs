using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// The images of the settings files: the file keeps the image's name (OriginalString), relative
    /// to the file's folder or absolute; the image is read from it when asked for.
    /// </summary>
    public static class ThemeImage
    {
        public static BitmapImage Load(string originalString, string fullFileName)
        {
            if (string.IsNullOrEmpty(originalString))
            {
                return null;
            }
            var uri = new Uri(originalString, UriKind.RelativeOrAbsolute);
            if (!uri.IsAbsoluteUri)
            {
                string folder = Path.GetDirectoryName(fullFileName ?? GlobalApplicationInfo.ApplicationDataPath) ?? string.Empty;
                uri = new Uri(Path.GetFullPath(Path.Combine(folder, originalString)));
            }
            return new BitmapImage(uri);
        }

        public static string Name(BitmapImage image)
        {
            return image == null || image.UriSource == null ? null : image.UriSource.OriginalString;
        }
    }
}
