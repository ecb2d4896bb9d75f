// Stand-in for Unity's Android bridge: answers as a device with Google Play services and no other app installed.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, new object[0]);
        }

        T Answer<T>(string name, object[] args)
        {
            Debug.Log("Android: " + className + "." + name + "(" + string.Join(", ", args) + ")");
            switch (name)
            {
                case "getLaunchIntentForPackage":
                    return default;
                case "isGooglePlayServicesAvailable":
                    return (T)(object)0;
            }
            // Any other member answers default, or a new object named after the member, instead of
            // calling into Java as Unity does.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
