namespace RennoFen.GMTool.GmClientCommon
{
    /// <summary>
    /// The signed-in operator, whose id and name go with every GM order. Sign-in is not rebuilt
    /// here: the program's start fills it from the operating-system user.
    /// </summary>
    public class Env
    {
        private static Env instance = new Env();
        public static Env Instance
        {
            get { return instance; }
        }

        public string MyId { get; set; }
        public string MyName { get; set; }
    }
}
