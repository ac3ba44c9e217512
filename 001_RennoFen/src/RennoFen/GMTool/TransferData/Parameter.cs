namespace RennoFen.GMTool.TransferData
{
    /// <summary>
    /// A named, typed parameter of a GM server command.
    /// </summary>
    public class Parameter
    {
        public Parameter(string name, object value, SqlType sqlType, int size)
            : this(name, value, sqlType, size, false)
        {
        }

        public Parameter(string name, object value, SqlType sqlType, int size, bool isOutput)
        {
            Name = name;
            Value = value;
            SqlType = sqlType;
            Size = size;
            IsOutput = isOutput;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
        public SqlType SqlType { get; private set; }
        public int Size { get; private set; }
        public bool IsOutput { get; private set; }
    }
}
