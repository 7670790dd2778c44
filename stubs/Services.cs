// Stand-ins for Unity Ads, Unity Analytics and Firebase Analytics: they print what they are told.
// An ad is ready for a non-empty placement id, and reports on the next frame that it was watched.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => !string.IsNullOrEmpty(placementId);

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("[Ads] showing " + placementId);
            Host.Run(dt =>
            {
                showOptions.resultCallback(ShowResult.Finished);
                return false;
            });
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[Analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        private readonly string _text;

        public Parameter(string parameterName, string parameterValue) => _text = parameterName + "=" + parameterValue;

        public override string ToString() => _text;
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// The screenClass argument is ignored here. Firebase records it as the class of the
        /// screen, together with the screen name.
        /// </summary>
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("[Firebase] screen " + screenName);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("[Firebase] " + name + " " + string.Join<Parameter>(", ", parameters));
        }
    }
}
