// Stand-in for the game's account server and its client (Server), which cannot be had: no network.
// It keeps the accounts it is given in memory, refuses a taken user name and a wrong password, and
// gives each sign up or log in an auth token. Only the members LoginScreen uses.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class Server : MonoBehaviour
{
    public string authToken;

    readonly Dictionary<string, string> passwords = new Dictionary<string, string>();

    public sealed class User
    {
        public string auth_token;
    }

    public abstract class Request
    {
        public string rawError;
        public User user;
        internal abstract void answer(Dictionary<string, string> passwords);
    }

    public sealed class UserCreateRequest : Request
    {
        public enum Error { usernameTaken }
        public Error? error;
        readonly string username, password;

        public UserCreateRequest(string email, string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        internal override void answer(Dictionary<string, string> passwords)
        {
            if (passwords.ContainsKey(username))
            {
                error = Error.usernameTaken;
                rawError = "username taken";
                return;
            }
            passwords[username] = password;
            user = new User { auth_token = Guid.NewGuid().ToString("N") };
        }
    }

    public sealed class UserLoginRequest : Request
    {
        public enum Error { invalidCredentials }
        public Error? error;
        readonly string username, password;

        public UserLoginRequest(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        internal override void answer(Dictionary<string, string> passwords)
        {
            string known;
            if (!passwords.TryGetValue(username, out known) || known != password)
            {
                error = Error.invalidCredentials;
                rawError = "invalid credentials";
                return;
            }
            user = new User { auth_token = Guid.NewGuid().ToString("N") };
        }
    }

    /// <summary>Answers on the next frame, as a reply would come later.</summary>
    public IEnumerator sendRequest(Request request)
    {
        yield return null;
        request.answer(passwords);
    }
}
