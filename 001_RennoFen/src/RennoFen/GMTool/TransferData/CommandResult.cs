using RennoFen.GMTool.Error;

namespace RennoFen.GMTool.TransferData
{
    /// <summary>
    /// The result of one command of a request; CommandError is null when the command succeeded.
    /// </summary>
    public class CommandResult
    {
        public CommandError CommandError { get; set; }
    }
}
