// Stands in for Android.OS.Bundle: a string-keyed bag of values.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public ICollection<string> KeySet() => values.Keys;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => Get(key) as string;
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value;
        public IList<string> GetStringArrayList(string key) => Get(key) as IList<string>;
        public void PutAll(Bundle bundle) { foreach (var kv in bundle.values) values[kv.Key] = kv.Value; }
        /// <summary>
        /// Prints {key=value} and lists by .NET type name; Android's Bundle prints
        /// Bundle[{key=value}] with list contents.
        /// </summary>
        public override string ToString() => "{" + string.Join(", ", System.Linq.Enumerable.Select(values, kv => kv.Key + "=" + kv.Value)) + "}";
    }
}
