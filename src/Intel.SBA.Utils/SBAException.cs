using System;

namespace Intel.SBA.Utils
{
    /// <summary>A failure of the product, with a message for the user or the log.</summary>
    [Serializable]
    public class SBAException : Exception
    {
        public SBAException(MessagesId message)
            : base(LocalizedMessages.GetMessage(message))
        {
        }

        public SBAException(string message)
            : base(message)
        {
        }

        public SBAException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
