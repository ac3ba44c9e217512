namespace RennoFen.GMTool.Error
{
    /// <summary>
    /// Whether a request failed as a whole: None when it did not.
    /// </summary>
    public enum GroupErrorType
    {
        None,
        Error
    }
}
