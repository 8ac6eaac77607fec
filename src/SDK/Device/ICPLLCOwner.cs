namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// The user interface that owns a device list. The library's caller hands it in.
    /// </summary>
    public interface ICPLLCOwner
    {
        string Name { get; }
    }
}
