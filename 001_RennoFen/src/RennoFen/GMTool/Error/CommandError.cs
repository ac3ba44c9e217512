namespace RennoFen.GMTool.Error
{
    /// <summary>
    /// The error of one command: the server's message and stack trace.
    /// </summary>
    public class CommandError
    {
        public string Message { get; set; }
        public string StackTrace { get; set; }
    }
}
