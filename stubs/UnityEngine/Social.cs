// Stand-in for the engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms and its Impl
// namespace). The default platform has no service behind it: authentication and reports fail
// until another platform (Play Games) is made Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get => _active ??= new Local();
            set => _active = value;
        }

        public static ILocalUser localUser => Active.localUser;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement { }

    /// <summary>The default platform: no service, so nothing succeeds.</summary>
    public class Local : ISocialPlatform
    {
        private ILocalUser _user;

        public ILocalUser localUser => _user ??= new Impl.LocalUser(this);

        public void Authenticate(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>A platform's local user: Authenticate asks the platform, which fills in the user.</summary>
    public class LocalUser : ILocalUser
    {
        private readonly ISocialPlatform _platform;

        public LocalUser(ISocialPlatform platform) { _platform = platform; }

        public string id { get; private set; } = "0";
        public string userName { get; private set; } = "Uninitialized";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback) => _platform.Authenticate(this, callback);

        public void SetUserID(string id) => this.id = id;
        public void SetUserName(string name) => userName = name;
        public void SetAuthenticated(bool value) => authenticated = value;
    }
}
