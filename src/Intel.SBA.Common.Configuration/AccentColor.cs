namespace Intel.SBA.Common.Configuration
{
    /// <summary>The accent colour of the product's screens.</summary>
    public class AccentColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    /// <summary>The background of the product's screens.</summary>
    public enum BackgroundColorTheme
    {
        Light,
        Dark
    }
}
