// Stands in for Android.Content.Intent and ActivityFlags: an action, data or component, categories, flags and extras.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext.PackageName, type.FullName); }

        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public ComponentName Component { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public List<string> Categories { get; } = new List<string>();
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        /// <summary>
        /// A repeated category is kept twice in this list; Android holds categories as a set, so a
        /// repeat is ignored.
        /// </summary>
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent PutExtra(string name, string value) { (Extras ??= new Bundle()).PutString(name, value); return this; }
        public Intent PutExtras(Bundle extras) { (Extras ??= new Bundle()).PutAll(extras); return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);

        /// <summary>
        /// Prints the action, data, component and extras separated by spaces, not in Android's
        /// "Intent { act=... }" form.
        /// </summary>
        public override string ToString() => string.Join(" ", new object[] { Action, Data, Component, Extras }.Where(p => p != null));
    }
}
