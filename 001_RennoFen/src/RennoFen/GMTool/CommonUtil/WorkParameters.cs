/*
 * Holds named command parameters in a SortedList keyed by name, with an optional realm name fixed
 * at construction. The add overloads create Parameter entries, and SetValue and GetValue change or
 * read an entry's Value by key.
 */
using System.Collections.Generic;
using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil
{
    public class WorkParameters
    {
        private SortedList<string, Parameter> param;
        public SortedList<string, Parameter> Param
        {
            get { return param; }
        }

        private string realmName = "";
        public string RealmName
        {
            get { return realmName; }
        }

        public WorkParameters()
        {
            param = new SortedList<string, Parameter>();
        }
        public WorkParameters(string realmName)
        {
            param = new SortedList<string, Parameter>();
            this.realmName = realmName;
        }

        public void SetValue(string key, object value)
        {
            // IndexOfKey returns -1 for an unknown key, and Values[-1] throws
            // ArgumentOutOfRangeException, so the key must already have been added.
            Param.Values[param.IndexOfKey(key)].Value = value;
        }

        public object GetValue(string key)
        {
            return Param.Values[param.IndexOfKey(key)].Value;
        }

        public void add(string Key, object value, SqlType sqlType)
        {
            // A size of 0 is passed when none is given. Adding a key that already exists throws
            // ArgumentException.
            param.Add(Key, new Parameter(Key, value, sqlType, 0));
        }

        public void add(string Key, object value, SqlType sqlType, int size)
        {
            param.Add(Key, new Parameter(Key, value, sqlType, size));
        }

        public void add(string Key, object value, SqlType sqlType, int size, bool isOutput)
        {
            param.Add(Key, new Parameter(Key, value, sqlType, size, isOutput));
        }
    }
}
