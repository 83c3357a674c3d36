using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates
{
    public static class FacebookUtils
    {
        public const string LOGIN_KEY = "facebook_login";
        public const string RumGiftType = "rum";
        public const string GiveRumTag = "give_rum";
        public const string AskRumTag = "ask_rum";

        public static event Action OnSocialLoginRecived;

        // A Facebook login waits to be sent to the game server (RequestSocialLogin).
        public static bool LoginRequestSend;

        private static readonly List<string> m_Permissions = new List<string> { "public_profile", "user_friends" };

        public static string InviteTitle
        {
            get { return LocalizationManager.GetText("FacebookInviteTitle"); }
        }

        public static void Init(Action onInitComplete)
        {
            FB.Init(() => onInitComplete());
        }

        public static bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public static string UserID()
        {
            return IsLoggedIn() ? AccessToken.CurrentAccessToken.UserId : string.Empty;
        }

        public static void Login(Action onLogin, Action onCancel)
        {
            FB.LogInWithReadPermissions(m_Permissions, result =>
            {
                if (FB.IsLoggedIn)
                {
                    PlayerPrefs.SetInt(LOGIN_KEY, 1);
                    LoginRequestSend = true;
                    onLogin();
                }
                else
                {
                    onCancel();
                }
            });
        }

        public static void Logout()
        {
            FB.LogOut();
            PlayerPrefs.SetInt(LOGIN_KEY, 0);
        }

        public static void Share(string title, string description, Action onApproved, Action onCancel)
        {
            FB.ShareLink(null, title, description, null, result =>
            {
                if (result.Error == null && !result.Cancelled)
                    onApproved();
                else
                    onCancel();
            });
        }

        public static void CallAppRequestAsFriendSelector(string title, FacebookDelegate<IResult> callback = null)
        {
            FB.AppRequest(title, null, null, null, null, string.Empty, title, callback);
        }

        public static void CallAppRequestAsGetAppRequests(Action<List<AppRequestData>> onRequests)
        {
            FB.API("/me/apprequests", HttpMethod.GET, result =>
            {
                List<AppRequestData> requests = new List<AppRequestData>();
                if (result.Error == null)
                {
                    foreach (Dictionary<string, object> request in (List<object>)ParseResult(result)["data"])
                    {
                        string id = (string)request["id"];
                        requests.Add(new AppRequestData
                        {
                            RequestID = id,
                            RequestIDGetGift = id,
                            FriendID = (string)((Dictionary<string, object>)request["from"])["id"],
                            RequestData = request.ContainsKey("data") ? (string)request["data"] : string.Empty
                        });
                    }
                }
                onRequests(requests);
            });
        }

        public static void RemoveAppRequest(string requestID)
        {
            FB.API(requestID, HttpMethod.DELETE);
        }

        public static Dictionary<string, object> ParseResult(IResult result)
        {
            return Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        }

        // The callers pass false, false; what the two flags chose is not shown by them.
        public static void GetFacebookFriends(Action onFriendsLoaded, bool flag1, bool flag2)
        {
            FB.API("/me/friends", HttpMethod.GET, result =>
            {
                if (result.Error != null)
                {
                    onFriendsLoaded();
                    return;
                }
                List<string> ids = new List<string>();
                foreach (Dictionary<string, object> friend in (List<object>)ParseResult(result)["data"])
                {
                    ids.Add((string)friend["id"]);
                }
                GameSettings.Instance.Player.RequestFriendList(data => onFriendsLoaded(), ids.ToArray());
            });
        }

        public static void ReasignIslandWhenLostConnection(Action onReasigned)
        {
            GameSettings.Instance.Player.RequestSocialLogin(data => onReasigned(), UserID(), "fb");
        }

        public static void SocialLoginReciveHandler(SFSObject data)
        {
            LoginRequestSend = false;
            if (OnSocialLoginRecived != null)
            {
                OnSocialLoginRecived();
            }
        }

        public static void ClearEvents()
        {
            OnSocialLoginRecived = null;
        }
    }
}
