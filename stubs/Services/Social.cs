// Stands in for the platform sign-in service: nobody is ever signed in, and Authenticate answers false.
using System;

namespace UnityEngine
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) { callback(false); }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
        public static int leaderboardShown;
        public static int achievementsShown;
        public static void ShowLeaderboardUI() { leaderboardShown++; }
        public static void ShowAchievementsUI() { achievementsShown++; }
    }
}
