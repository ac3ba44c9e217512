using System;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;

namespace RennoFen.GMTool.BaseData
{
    /// <summary>
    /// Lets language.lib and commondata.lib bring back only the types they hold (Language,
    /// CommonData and their DataTables); any other type in the file stops the load.
    /// </summary>
    public class BaseDataBinder : SerializationBinder
    {
        private static readonly Type[] allowed = { typeof(Language), typeof(CommonData), typeof(DataTable), typeof(Version) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in allowed)
            {
                if (type.FullName == typeName && type.Assembly.GetName().Name == new AssemblyName(assemblyName).Name)
                    return type;
            }
            throw new SerializationException("Type not allowed in a data file: " + typeName);
        }
    }
}
