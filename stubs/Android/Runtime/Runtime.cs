// Stands in for Android.Runtime: GeneratedEnumAttribute and the resource id fix-up of library Resource classes.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        // Library ids are the app's ids already: the one Resource class is generated from the app's R.
        public static void UpdateIdValues() { }
    }
}
