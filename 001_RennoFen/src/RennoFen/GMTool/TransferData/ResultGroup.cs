using System.Collections.Generic;
using RennoFen.GMTool.Error;

namespace RennoFen.GMTool.TransferData
{
    /// <summary>
    /// The result of a request to the GM server: the error of the request as a whole (of type None
    /// when there is none) and the result of each of its commands.
    /// </summary>
    public class ResultGroup
    {
        private List<CommandResult> commandResults = new List<CommandResult>();

        public ResultGroup()
        {
            GroupError = new GroupError();
        }

        public GroupError GroupError { get; set; }

        public List<CommandResult> GetCommandList()
        {
            return commandResults;
        }
    }
}
