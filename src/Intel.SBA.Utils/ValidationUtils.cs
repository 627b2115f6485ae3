using System;
using System.IO;

namespace Intel.SBA.Utils
{
    /// <summary>
    /// Limits of what the user may enter: text lengths per field and image file sizes.
    /// </summary>
    public static class ValidationUtils
    {
        /// <summary>The largest image file the product shows (bytes).</summary>
        private const long MaxImageSize = 1024 * 1024;

        public static int GetMaxLengthOfField(FieldType field)
        {
            switch (field)
            {
                case FieldType.ProductName:
                case FieldType.CompanyName:
                case FieldType.CustomAppName:
                case FieldType.HealthCenterName:
                case FieldType.SoftwareMonitorServiceName:
                case FieldType.SoftwareMonitorProcessName:
                    return 50;
                case FieldType.SupportNumber:
                    return 30;
                case FieldType.CustomAppDescription:
                case FieldType.CompanyMailingAddress:
                    return 300;
                case FieldType.EulaText:
                case FieldType.CustomAppLaunchCommandArguments:
                    return 260;
                default:
                    return 100;
            }
        }

        /// <summary>True when the image file is not larger than the limit.</summary>
        public static bool ValidateMaxImageSize(string imagePath)
        {
            return new FileInfo(imagePath).Length <= MaxImageSize;
        }

        /// <summary>As ValidateMaxImageSize(string); an image that is not a local file passes.</summary>
        public static bool ValidateMaxImageSize(Uri imageUri)
        {
            return imageUri == null || !imageUri.IsAbsoluteUri || !imageUri.IsFile || ValidateMaxImageSize(imageUri.LocalPath);
        }
    }
}
