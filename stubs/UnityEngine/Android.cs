// Stands in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject), i.e. the device: calls that return
// objects give stand-in objects, Settings.Secure's android_id gives an id made once per data folder and kept there,
// other calls give their type's default. Calls that return nothing are printed.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName, new object[0]); }

        public void Call(string methodName, params object[] args)
        {
            Console.Error.WriteLine("Android: " + className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args, a => a is AndroidJavaObject o ? o.className : a?.ToString() ?? "null")) + ")");
        }

        public void Dispose() { }

        T Answer<T>(string member, object[] args)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + member);
            if (typeof(T) == typeof(string) && className == "android.provider.Settings$Secure" && member == "getString"
                && args.Length == 2 && (args[1] as string) == "android_id")
                return (T)(object)AndroidId();
            return default(T);
        }

        static string AndroidId()
        {
            string file = Path.Combine(Application.persistentDataPath, "android_id");
            if (File.Exists(file)) return File.ReadAllText(file).Trim();
            string id = Guid.NewGuid().ToString("N").Substring(0, 16);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, id);
            return id;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
