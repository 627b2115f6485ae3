/*
 * Looks up message text in one ResourceManager over this assembly's Messages resources, keyed by
 * the enum member's name: MessagesId text is translated into Culture or a given culture, while
 * NonLocalizedMessagesId and the unlocalized overload read the invariant, neutral resources.
 */
using System.Globalization;
using System.Resources;

namespace Intel.SBA.Utils
{
    /// <summary>
    /// Reads the product's messages from the Messages resources, in <see cref="Culture"/> unless
    /// another culture is given.
    /// </summary>
    public static class LocalizedMessages
    {
        private static readonly ResourceManager Resources = new ResourceManager("Intel.SBA.Utils.Messages", typeof(LocalizedMessages).Assembly);

        /// <summary>
        /// When null, ResourceManager uses the current thread's UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string GetMessage(MessagesId id)
        {
            return GetMessage(id, Culture);
        }

        public static string GetMessage(MessagesId id, CultureInfo culture)
        {
            // A key missing in that culture falls back through parent cultures to the neutral
            // resources; null when absent there too.
            return Resources.GetString(id.ToString(), culture);
        }

        public static string GetMessage(NonLocalizedMessagesId id)
        {
            return GetUnlocalizedMessage(id.ToString());
        }

        public static string GetUnlocalizedMessage(MessagesId id)
        {
            return GetUnlocalizedMessage(id.ToString());
        }

        private static string GetUnlocalizedMessage(string name)
        {
            return Resources.GetString(name, CultureInfo.InvariantCulture);
        }
    }
}
