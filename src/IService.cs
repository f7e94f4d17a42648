namespace MelmeNix
{
    /// <summary>
    /// Base of every service contract that the helper serves over JSON-RPC.
    /// </summary>
    public interface IService
    {
    }
}
