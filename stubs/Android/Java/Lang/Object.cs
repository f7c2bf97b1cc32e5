// Part of the Android stand-in: the root of every Java peer type; it also carries an int or a string (a view's Tag, an adapter's item).
namespace Java.Lang
{
    public class Object
    {
        public Object()
        {
        }

        public Object(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        internal object Value { get; private set; }

        public static implicit operator Object(int value) => new Object { Value = value };
        public static implicit operator Object(string value) => value == null ? null : new Object { Value = value };
        public static explicit operator int(Object value) => (int)value.Value;
        public static explicit operator string(Object value) => value?.Value as string ?? value?.ToString();

        public override string ToString() => Value != null ? Value.ToString() : base.ToString();
    }
}
