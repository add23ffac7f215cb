// Stand-in for the Unity engine's UnityEngine.SocialPlatforms: the signed-in player of a sign-in service.
// The game only imports the namespace; Social.localUser (in Misc.cs) is the one user, never signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
