namespace Intel.SBA.Utils
{
    /// <summary>Texts of the support log (never translated).</summary>
    public static class SupportInfo
    {
        public const string SetCultureFails = "The UI culture {0} could not be set.";
    }
}
