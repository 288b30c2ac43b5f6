namespace GarlaLio.Client
{
    /// <summary>
    /// Which driver command a response answers; sent as the command's user data and read back from
    /// the response.
    /// </summary>
    public enum RequestType
    {
        IsSupported,
        IsSupportedVersion,
        ListTables,
        GetTable
    }
}
