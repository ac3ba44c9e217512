namespace RennoFen.GMTool.Error
{
    /// <summary>
    /// The error of a request as a whole: its type, the job it ran, and the server's message and stack
    /// trace.
    /// </summary>
    public class GroupError
    {
        public GroupErrorType Type { get; set; }
        public string JobName { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
    }
}
