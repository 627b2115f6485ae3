using System.Text.RegularExpressions;

namespace Intel.SBA.Utils
{
    /// <summary>
    /// String tests and clean-ups; each also works as an extension method.
    /// </summary>
    public static class StringUtils
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>A HECI driver version as "major.minor.hotfix.build".</summary>
        public static string HeciVersionFromUintsToString(uint major, uint minor, uint hotfix, uint build)
        {
            return major + "." + minor + "." + hotfix + "." + build;
        }

        /// <summary>True for null, empty or white space only.</summary>
        public static bool IsTrimmedStringNullOrEmpty(this string text)
        {
            return text == null || text.Trim().Length == 0;
        }

        /// <summary>Trims the ends and folds every run of white space inside into one space.</summary>
        public static string TrimStringWhiteSpace(string text)
        {
            return text == null ? null : Regex.Replace(text.Trim(), @"\s+", " ");
        }

        /// <summary>
        /// Lower case with the trademark signs written one way ("®" and "™" as "(r)" and "(tm)"),
        /// so that names differing only there compare equal.
        /// </summary>
        public static string ToLowerReplaceCopyrights(this string text)
        {
            return text == null ? null : text.Replace("®", "(R)").Replace("™", "(TM)").ToLowerInvariant();
        }
    }
}
