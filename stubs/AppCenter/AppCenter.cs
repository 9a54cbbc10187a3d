// Stand-in for Microsoft.AppCenter (AppCenter, Analytics, Crashes), which is not served here.
// It has only the members the app calls, and writes what it receives to the output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine($"AppCenter: started {string.Join(", ", services.Select(s => s.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"Analytics: {name}" + AppCenterOutput.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"Crashes: {exception.GetType().Name}: {exception.Message}" + AppCenterOutput.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter
{
    internal static class AppCenterOutput
    {
        internal static string Format(IDictionary<string, string> properties) =>
            properties == null ? "" : " {" + string.Join(", ", properties.Select(p => $"{p.Key}: {p.Value}")) + "}";
    }
}
