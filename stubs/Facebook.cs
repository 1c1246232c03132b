// Stand-in for the Facebook SDK (Facebook.Unity), sign-in: once initialised, a log-in succeeds as the machine's user.
using System;
using System.Collections.Generic;

namespace Facebook.Unity;

public interface ILoginResult { }

class LoginResult : ILoginResult { }

public class AccessToken
{
    public static AccessToken CurrentAccessToken;
    public string UserId;
}

public static class FB
{
    static bool initialized;
    public static bool IsLoggedIn;
    public static void Init() => initialized = true;

    public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
    {
        IsLoggedIn = initialized;
        AccessToken.CurrentAccessToken = new AccessToken { UserId = Environment.UserName };
        callback(new LoginResult());
    }
}
