// Part of the Android stand-in: java.lang's Object (which also carries an int or a string: a view's Tag, an adapter's item), String and Class.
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

        /// <summary>The Java class; Xamarin names a managed subclass after its lower-cased namespace and its name.</summary>
        public Class Class => new Class(GetType());

        public static implicit operator Object(int value) => new Object { Value = value };
        public static implicit operator Object(string value) => value == null ? null : new Object { Value = value };
        public static explicit operator int(Object value) => (int)value.Value;
        public static explicit operator string(Object value) => value?.Value as string ?? value?.ToString();

        public override string ToString() => Value != null ? Value.ToString() : GetType().FullName + "@" + GetHashCode().ToString("x");
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _text;

        public String(string text)
        {
            _text = text ?? "";
        }

        public override string ToString() => _text;
    }

    public sealed class Class : Object
    {
        private readonly System.Type _type;

        internal Class(System.Type type)
        {
            _type = type;
        }

        public override string ToString() => "class " + (_type.Namespace ?? "").ToLowerInvariant() + "." + _type.Name;
    }
}
