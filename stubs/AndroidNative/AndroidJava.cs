// Stand-in for UnityEngine's Java bridge (AndroidJavaObject, AndroidJavaClass): a tiny model of the few Android calls
// the game makes (external storage folder, installed packages); other calls throw as a missing Java method would.
using System;
using System.Collections;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_Class;
        internal readonly object m_Value;    // what the Java object holds: a path, a list, a package name
        internal AndroidJavaObject(string className, object value) { m_Class = className; m_Value = value; }

        public T Call<T>(string methodName, params object[] args) { return (T)JavaModel.Answer(m_Class, methodName, this, args); }
        public T Get<T>(string fieldName) { return (T)JavaModel.Answer(m_Class, fieldName, this, null); }
        /// <summary>
        /// In this stub Dispose does nothing, while in Unity it releases the reference to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
        public override string ToString() { return m_Class; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null) { }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)JavaModel.Answer(m_Class, methodName, null, args); }
        public T GetStatic<T>(string fieldName) { return (T)JavaModel.Answer(m_Class, fieldName, null, null); }
    }

    static class JavaModel
    {
        internal static object Answer(string cls, string member, AndroidJavaObject self, object[] args)
        {
            switch (cls + "." + member)
            {
                case "android.os.Environment.getExternalStorageDirectory": return new AndroidJavaObject("java.io.File", AndroidDevice.ExternalStorage());
                case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity", null);
                case "android.app.Activity.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager", null);
                case "android.content.pm.PackageManager.getInstalledPackages":
                    return new AndroidJavaObject("java.util.List", AndroidDevice.InstalledPackages.Select(p => new AndroidJavaObject("android.content.pm.PackageInfo", p)).ToList());
                case "java.util.List.size": return ((IList)self.m_Value).Count;
                case "java.util.List.get": return ((IList)self.m_Value)[Convert.ToInt32(args[0])];
                case "android.content.pm.PackageInfo.packageName": return self.m_Value;
                case "java.io.File.toString": return self.m_Value;
            }
            // An unknown member throws InvalidOperationException here, whereas Unity throws
            // AndroidJavaException for a missing Java method.
            throw new InvalidOperationException("java.lang.NoSuchMethodError: no " + member + " in " + cls);
        }
    }
}
