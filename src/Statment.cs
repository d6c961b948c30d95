/*
 * A named request with key/value parameters, queued by SDK and read back by Timer1_Tick. Add
 * appends without checking for duplicate keys, and GetValue returns the first match in order or
 * null when none matches. A null then throws when the caller casts it to byte or ushort.
 */
using System.Collections.Generic;

namespace PRN0N1117
{
    public class Statment
    {
        public string Name
        {
            get;
            set;
        }

        public List<Parameter> Parameters
        {
            get;
            set;
        }

        public bool Executed
        {
            get;
            set;
        }

        public bool Result
        {
            get;
            set;
        }

        public Statment(string Name)
        {
            this.Name = Name;
            this.Parameters = new List<Parameter>();
        }

        public void Add(string Key, object Value)
        {
            this.Parameters.Add(new Parameter(Key, Value));
        }

        public object GetValue(string Key)
        {
            for (int i = 0; this.Parameters != null && i < this.Parameters.Count; i++)
            {
                // The == operator compares strings ordinally and case-sensitively.
                if (this.Parameters[i].Key == Key)
                {
                    return this.Parameters[i].Value;
                }
            }
            return null;
        }
    }
}
