using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Mobage;
using System;

public class SessionManager : MonoBehaviour {
    public delegate void OnFinishAuthorizeDelegate(bool success, string message);

    public const string kFacebookAccessTokenKey = "FACEBOOK_ACCESS_TOKEN";
    public const string kUserIdKey              = "UserID";
    public const string kOauth2AccessToken = "ACCESS_TOKEN";

    //----------------------------------------------------------------------------------
    // UnityObjects
    //----------------------------------------------------------------------------------

    /// <summary>
    /// ログイン完了時のコールバック関数
    /// </summary>
    private OnFinishAuthorizeDelegate finishLoginCallback  = null;
    private OnFinishAuthorizeDelegate finishOauth2Callback = null;

    private static SessionManager _instance;
    public static SessionManager Instance {
        get { return _instance; }
    }

    /// <summary>
    /// ローディング中かどうか
    /// </summary>
    private bool loading = false;

    private string oauth2AccessToken = null;

    private User currentUser;

    private bool mobageLoginFinished = false;
    private bool mobageLoginSuccess = false;
    private string mobageLoginMsg = null;

    private SimpleAPIStatus verifyTokenStatus;
    private Error verifyTokenError;
    private string verifyTokenVerifier;
    private bool verifyTokenFinish = false;

    //----------------------------------------------------------------------------------
    // MonoBehaviour
    //----------------------------------------------------------------------------------

    public string FacebookAccessToken = string.Empty;

    private bool intialized = false;

    private string requestToken = string.Empty;

    void Awake () {
        _instance = this;
        // ユーザー情報を取得
        hasLoggedInBefore = !string.IsNullOrEmpty(PlayerPrefs.GetString(SessionManager.kUserIdKey));
        oauth2AccessToken = PlayerPrefs.GetString(kOauth2AccessToken);
    }

    //----------------------------------------------------------------------------------
    // Session
    //----------------------------------------------------------------------------------

    private bool hasLoggedInBefore = false;
    /// <summary>
    /// ユーザーがこれまでにログインしたことがあるかどうか
    /// </summary>
    public bool HasLoggedInBefore { get { return hasLoggedInBefore;}}

    private bool loggedIn = false;
    /// <summary>
    /// ログイン済みかどうか
    /// </summary>
    public bool LoggedIn { get { return loggedIn;}}

    /// <summary>
    /// ログイン
    /// </summary>
    /// <param name="callback">ログイン完了時に呼ばれるコールバック関数</param>
    public void StartLogin(OnFinishAuthorizeDelegate callback) {
        // 指定したコールバック関数を記録しておく
        finishLoginCallback = callback;
        loginMobage();
    }

    // ログイン完了時に呼ばれる共通処理
    private void FinishLogin(bool successful, string msg) {
        Debug.Log("*** Finish login");
        if (successful) {
            PlayerPrefs.SetString(kUserIdKey, currentUser.uid);
            PlayerPrefs.Save();
            loggedIn = true;
        }

        if (finishLoginCallback != null) {
            finishLoginCallback(successful, msg);
        }
        finishLoginCallback = null;
    }

    static Mobage.SocialService.executeLogout_onCompleteCallback  ala = null;

    public void Logout() {

        ServerApi.mobageUid = string.Empty;
        ServerApi.mobageNick = string.Empty;
        ServerApi.Instance.UpdateHeader();
        loggedIn = false;

        PlayerPrefs.DeleteKey(kFacebookAccessTokenKey);
        PlayerPrefs.DeleteKey(kUserIdKey);
        PlayerPrefs.Save();

        // UserData.CurrentUserStatus
        UserData.Instance.CurrentUserStatus = UserData.UserStatus.Unknown;

        Mobage.SocialService.executeLogout(
            (SimpleAPIStatus status, Mobage.Error error)=>{}
        );
        currentUser = null;
    }

    //----------------------------------------------------------------------------------
    // Reauthorization
    //----------------------------------------------------------------------------------

    /// <summary>
    /// 再認証してセッションを継続する
    /// </summary>
    /// <param name="callback">完了後に呼ばれるコールバック関数</param>
    public void Reauthorize(OnFinishAuthorizeDelegate callback) {
        Debug.Log("*** Request reauthorize");
        finishLoginCallback = callback;
        if (currentUser != null) {
            getMobageRequestToken();
        } else {
            loginMobage();
        }
    }

    //----------------------------------------------------------------------------------
    // Mobage login
    //----------------------------------------------------------------------------------

    private void InitializeMobage() {
        // Mobage Mediationの初期化
        if (intialized) {
            return;
        }
        intialized = true;

        string VERSION = "1.0";
        string APP_ID  = "YOUR_IOS_APP_ID";
        string CLIENT_KEY = string.Empty;
        string CLIENT_SECRET = string.Empty;

        #if UNITY_IPHONE
        ServerEnvironment environment = ServerEnvironment.Staging;
        CLIENT_KEY = "";
        CLIENT_SECRET = "";
        #elif UNITY_ANDROID
        ServerEnvironment environment = ServerEnvironment.Staging;
        APP_ID     = "YOUR_ANDROID_APP_ID";
        CLIENT_KEY = "YOUR_CLIENT_KEY";
        CLIENT_SECRET = "YOUR_CLIENT_SECRET";
        #else
        ServerEnvironment environment = ServerEnvironment.Staging;
        #endif
    
        Mobage.Mobage.initializeMobageWithStandardParameters(environment, APP_ID, VERSION, CLIENT_KEY, CLIENT_SECRET);
    }

    /// <summary>
    /// Mobageへログイン
    /// </summary>
    private void loginMobage() {
        // Mobageの初期化
        InitializeMobage();

        // ログイン状態の更新フラグ
        mobageLoginFinished = false;
        // ログイン完了を待つコルーチンを開始
        StartCoroutine(waitForMobageLogin());

        // ログインの開始
        Mobage.SocialService.executeLogin(
            // ログイン手続きの後に呼ばれるコールバック
            (Mobage.CancelableAPIStatus loginStatus, Mobage.Error loginError)=>
        {
            switch (loginStatus) {
            case CancelableAPIStatus.Canceled:
                OnMobageLoginComplete(false, loginError);
                break;
            case CancelableAPIStatus.Failed:
                OnMobageLoginComplete(false, loginError);
                break;
            case CancelableAPIStatus.Success:
                Mobage.People.getCurrentUser(
                    (SimpleAPIStatus getUserStatus, Error getUserError, User currentUser)=>{
                        switch (getUserStatus) {
                        case SimpleAPIStatus.Success:
                            this.currentUser = currentUser;
                            OnMobageLoginComplete(true, null);
                            break;
                        case SimpleAPIStatus.Failed:
                            OnMobageLoginComplete(false, getUserError);
                            break;
                        }
                }
                );
                break;
            }
        });
    }

    private void OnMobageLoginComplete(bool successful, Mobage.Error error) {
        mobageLoginFinished = true;
        mobageLoginSuccess  = successful;
        if (error != null) {
            mobageLoginMsg = error.localizedDescription;
        }
        verifyTokenError = error;
    }

    private IEnumerator waitForMobageLogin() {
        while (!mobageLoginFinished) {
            yield return null;
        }
        var successful = mobageLoginSuccess;

        yield return null;

        Debug.Log("*** Finish login mobage: " + successful);

        if (successful) {
            if(currentUser!=null){
                if(FacebookAndroid.isSessionValid()){
                    FacebookAccessToken = FacebookAndroid.getAccessToken();
                }
                if(!string.IsNullOrEmpty(FacebookAccessToken)){
                    PlayerPrefs.SetString(kFacebookAccessTokenKey, FacebookAccessToken);
                    PlayerPrefs.Save();
                }
            }

            SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(()=> {
                getMobageRequestToken();
            }, 1.0f);
        } else {
            // エラーの通知
            Debug.Log("mobageLoginMsg: " + mobageLoginMsg + ", code: " + (verifyTokenError != null ? verifyTokenError.code.ToString() : "none"));
            FinishLogin(false, mobageLoginMsg);
        }
    }

    private void getMobageRequestToken() {
        Debug.Log("*** Start session");
        ServerApi.mobageUid = currentUser.uid;
        ServerApi.mobageNick = currentUser.nickname;
        ServerApi.Instance.UpdateHeader();

        if (HasLoggedInBefore) {
            var prevUserId = PlayerPrefs.GetString(SessionManager.kUserIdKey);
            if (!string.Equals(prevUserId, currentUser.uid)) {
                // UserIDが変わっていた場合はユーザー情報を再取得する
                UserData.Instance.CurrentUserStatus = UserData.UserStatus.Unknown;
            }
        }

        ServerApi.Instance.ReadObject<ServerApiResponse<Hashtable>, Hashtable>(
            ApiSocial.GetMobageRequestToken, 
            OnGetRequestTokenFailure,
            OnGetRequestTokenSuccess,
            null, // params
            RequestType.POST
            );
    }

    private void OnGetRequestTokenFailure(object error)
    {
        FinishLogin(false, error.ToString());
    }

    private void OnGetRequestTokenSuccess(object response)
    {
        var hashtable = (Hashtable)response;
        string token = null;

        if (hashtable.ContainsKey("temporary_oauth_token"))
        {
            token = hashtable["temporary_oauth_token"].ToString();
        }

        if (!string.IsNullOrEmpty(token))
        {
            getMobageVerifierToken(token.ToString());
        } else {
            FinishLogin(false, "Request token is null");
        }
    }

    private void getMobageVerifierToken(string token) {
        requestToken = token;
        verifyTokenFinish = false;
        // 認証完了を待つ
        StartCoroutine(waitForVerifyToken());

        // 認証の実行
        Mobage.Auth.authorizeToken(token, OnGotVerifierToken);
    }

    private void OnGotVerifierToken(SimpleAPIStatus status, Error error, string verifier) {
        verifyTokenStatus   = status;
        verifyTokenError    = error;
        verifyTokenVerifier = verifier;
        verifyTokenFinish   = true;
    }

    private IEnumerator waitForVerifyToken() {
        while (!verifyTokenFinish) {
            yield return null;
        }
        var status = verifyTokenStatus;
        var error  = verifyTokenError;
        var verifier = verifyTokenVerifier;
        yield return null;

        if (status == SimpleAPIStatus.Success) {
            SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(()=> {
                getMobageAccessToken(verifier);
            }, 1f);
        } else {
            Mobage.SocialService.executeLogout(
                (SimpleAPIStatus status2, Mobage.Error error2)=>{}
            );
            FinishLogin(false, error.localizedDescription);
        }
    }

    private void getMobageAccessToken(string verifier) {
        Debug.Log("*** Request credential");
        var prms = new Dictionary<string,string>();
        prms.Add("temporary_credential_token", requestToken);
        prms.Add("oauth_verifier", verifier);

        ServerApi.Instance.ReadObject<ServerApiResponse<Hashtable>, Hashtable>(
            ApiSocial.GetMobageAccessToken, 
            OnGetAccessTokenFailure,
            OnGetAccessTokenSuccess,
            prms,
            RequestType.POST
            );
    }

    private void OnGetAccessTokenFailure(object error)
    {
        FinishLogin(false, error.ToString());
    }

    private void OnGetAccessTokenSuccess(object response)
    {
        var hashtable = (Hashtable)response;
        var success = false;

        if (hashtable.ContainsKey("success"))
        {
            success = (bool)hashtable["success"];
        }

        if (!success)
        {
            FinishLogin(false, "Invalid response data");
        }
        else {
            FinishLogin(true, null);
        }

    }

    //----------------------------------------------------------------------------------
    // Oauth2 Provider
    //----------------------------------------------------------------------------------

    public string GetOauth2AccessToken() {
        return oauth2AccessToken;
    }

    public void ReauthorizeOauth2(OnFinishAuthorizeDelegate callback) {
        this.finishOauth2Callback = callback;
        Oauth2RequestAuth();
    }

    private void Oauth2RequestAuth() {
        Debug.Log("*** Request authorize server");
        var prms = new Dictionary<string,string>();
        var clientId = DevelopmentSettings.APP_CLIENT_ID;
        prms.Add("client_id", clientId);
        ServerApi.Instance.ReadObject<ServerApiResponse<Hashtable>, Hashtable>(
            ApiSocial.Oauth2RequestAuth, 
            (error) => {
                var errobj = error as ApiError;
                FinishOauth2Reauthorize(false, errobj.message);
            },
            (response) => {
                var hashtable = (Hashtable)response;
                string code = null;

                if (hashtable.ContainsKey("code")) {
                    code = hashtable["code"] as string;
                }

                if (string.IsNullOrEmpty(code))
                {
                    FinishOauth2Reauthorize(false, "Failed to request authorization.");
                }
                else {
                    Oauth2GetToken(code);
                }
            },
            prms, // params
            RequestType.POST
        );
    }

    private void Oauth2GetToken(string code) {
        Debug.Log("*** Get authorize token server");
        var prms = new Dictionary<string,string>();
        prms.Add("code", code);
        var clientId = DevelopmentSettings.APP_CLIENT_ID;
        prms.Add("client_id", clientId);
        ServerApi.Instance.ReadObject<ServerApiResponse<Hashtable>, Hashtable>(
            ApiSocial.Oauth2GetToken, 
            (error) => {
                var errobj = error as ApiError;
                FinishOauth2Reauthorize(false, errobj.message);
            },
            (response) => {
                var hashtable = (Hashtable)response;
                if (hashtable.ContainsKey("access_token")) {

                    var token = hashtable["access_token"] as string;
                    if (string.IsNullOrEmpty(token)) {
                        FinishOauth2Reauthorize(false, "Failed to request authorization token.");
                    } else {
                        oauth2AccessToken = "Bearer " + token;

                        var headers = new Hashtable();
                        headers.Add("AUTHORIZATION", oauth2AccessToken);
                        HttpRequest.AddHeader(headers);
                        FinishOauth2Reauthorize(true, null);
                    }
                } else {
                    FinishOauth2Reauthorize(false, "Failed to request authorization token.");
                }
            },
            prms, // params
            RequestType.POST
        );
    }

    private void FinishOauth2Reauthorize(bool success, string message) {
        if (success) {
            PlayerPrefs.SetString(kOauth2AccessToken, oauth2AccessToken);
            PlayerPrefs.Save();
        }

        if (finishOauth2Callback != null) {
            finishOauth2Callback(success, message);
        }
    }
}
