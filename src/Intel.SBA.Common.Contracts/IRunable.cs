namespace Intel.SBA.Common.Contracts
{
    /// <summary>An application part that a host starts.</summary>
    public interface IRunable
    {
        void Run();
    }
}
