namespace RennoFen.GMTool.TransferData
{
    /// <summary>
    /// The SQL type a command parameter is sent to the GM server with.
    /// </summary>
    public enum SqlType
    {
        Char,
        NVarChar,
        Int,
        UniqueIdentifier,
        BigInt,
        DateTime,
        TinyInt,
        Bit
    }
}
