/*
 * Holds the product's list of UI cultures as one static property.
 */
using System.Collections.Generic;

namespace Intel.SBA.Utils
{
    public static class LocalizationHelper
    {
        /// <summary>The UI languages of the product (culture names).</summary>
        public static IEnumerable<string> SupportedLanguages
        {
            get
            {
                // A new array on each read, sixteen culture names with en-US first.
                return new[] { "en-US", "de-DE", "es-ES", "fr-FR", "it-IT", "ja-JP", "ko-KR", "pl-PL", "pt-BR", "ru-RU", "th-TH", "tr-TR", "id-ID", "zh-CN", "zh-HK", "zh-TW" };
            }
        }
    }
}
