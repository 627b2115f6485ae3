namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// The ISV SDK that IsvSdk implements; callers call IsvSdk itself.
    /// </summary>
    public interface IIsv
    {
    }
}
