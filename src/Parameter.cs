/*
 * Named value held by a Statment. Value is boxed, so readers must cast back to exactly the type
 * that was stored.
 */
namespace PRN0N1117
{
    public class Parameter
    {
        public string Key
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        public Parameter(string Key, object Value)
        {
            this.Key = Key;
            this.Value = Value;
        }
    }
}
