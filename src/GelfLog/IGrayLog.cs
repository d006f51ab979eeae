namespace GelfLog
{
    /// <summary>
    /// A GELF logger: GrayLog sends each record to the log server, NullLog drops it.
    /// </summary>
    public interface IGrayLog
    {
        void Error(string message);

        void SetUUID(string uuid);
    }
} // namespace GelfLog
