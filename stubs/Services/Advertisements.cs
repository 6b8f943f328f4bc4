// Stands in for the ads service: a shown ad ends Failed unless a test's own call set the result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        static ShowResult nextResult = ShowResult.Failed;

        /// <summary>For a test: the result the next shown ad ends with.</summary>
        public static void SetNextResultForTest(ShowResult result) { nextResult = result; }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextResult;
            nextResult = ShowResult.Failed;
            options?.resultCallback?.Invoke(result);
        }
    }
}
