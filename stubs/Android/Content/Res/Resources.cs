// Stands in for Android.Content.Res.Resources: ids are looked up in the Resource classes aapt generated for the app.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();
        // The framework ids the app's code asks for.
        internal const int SearchPlateId = 0x01020000;

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            int i = name.IndexOf(':');
            if (i >= 0) { defPackage = name.Substring(0, i); name = name.Substring(i + 1); }
            i = name.IndexOf('/');
            if (i >= 0) { defType = name.Substring(0, i); name = name.Substring(i + 1); }
            // Of the framework's own ids, only id/search_plate is known here; any other android
            // name gives 0.
            if (defPackage == "android") return defType == "id" && name == "search_plate" ? SearchPlateId : 0;
            if (string.IsNullOrEmpty(defType)) return 0;
            var nested = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types))
                if (type.Name == nested && type.DeclaringType?.Name == "Resource" && type.GetField(name, BindingFlags.Public | BindingFlags.Static) is FieldInfo f && f.IsLiteral)
                    return (int)f.GetRawConstantValue();
            return 0;
        }

        // The name of an id, as Resources.getResourceEntryName answers.
        public string GetResourceEntryName(int resid)
        {
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types))
                if (type.DeclaringType?.Name == "Resource" && type.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == resid) is FieldInfo f)
                    return f.Name;
            throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
        }

        /// <summary>
        /// Any nonzero id gives a new empty Drawable here, even one that names no drawable; Android
        /// throws NotFoundException for such ids.
        /// </summary>
        public Graphics.Drawables.Drawable GetDrawable(int id) => id != 0 ? new Graphics.Drawables.Drawable() : throw new NotFoundException("Resource ID #0x0");

        static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
