/*
 * Sends analytic event data to a server through HttpRequest. Constructing an instance registers a
 * request header with HttpRequest. The string overload of ReadObject wraps the JSON in a shared
 * static dictionary under the key "data" and hands it to the dictionary overload. That overload
 * picks the endpoint from DevelopmentSettings.mode, sends an asynchronous request and routes the
 * outcome to the caller's success or failure callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnalyticAPI
{
    public string url = "http://dev-tools.example/analytic/api/logEvent/";
    /// <summary>
    /// Static, so every instance shares one dictionary; each string-overload call clears and
    /// refills it.
    /// </summary>
    private static Dictionary<string, string> dict = new Dictionary<string, string>();

    public static string EMPTY_JSON = "{}";

    public AnalyticAPI()
    {
        SetHeader();
    }

    private void SetHeader()
    {
        Hashtable header = new Hashtable();
        header.Add("HTTP-ZERO-BODHI-SVAHA", "YOUR_ANALYTIC_API_KEY");
        HttpRequest.AddHeader(header);
    }

    public void ReadObject<T, V>(string api, string jsonParam, HttpRequest.OnFailure onFailure = null,
        HttpRequest.OnSuccess onSuccess = null, RequestType requestType = RequestType.POST) where T : ServerApiResponse<V>
    {
        // Clearing first keeps Add from throwing on the "data" key left by an earlier call.
        dict.Clear();
        if (string.IsNullOrEmpty(jsonParam))
        {
            // Null or empty input is sent as "{}" instead.
            dict.Add("data", EMPTY_JSON);
        }
        else
        {
            dict.Add("data", jsonParam);
        }
        ReadObject<T, V>(api, onFailure, onSuccess, dict, requestType);
    }



    public void ReadObject<T, V>(string api, 
        HttpRequest.OnFailure onFailure = null, 
        HttpRequest.OnSuccess onSuccess = null,
        Dictionary<string, string> paramters = null, 
        RequestType requestType = RequestType.POST) where T : ServerApiResponse<V>
    {
        

        // Overwrites the url field on every call; if mode matches none of the three cases, the
        // value from the field initialiser or from a previous call is used.
        switch (DevelopmentSettings.mode)
        {
            case ServerApi.Mode.dev:
                url = "http://dev-tools.example/analytic/api/logEvents/";
                break;
            case ServerApi.Mode.stage:
                url = "http://stage-tools.example/analytic/api/logEvents/";
                break;
            case ServerApi.Mode.production:
                url = DevelopmentSettings.analyticRootUrl + "/analytic/api/logEvents/";
                break;
        }

        HttpRequest http = new HttpRequest();
        // The success flag picks the callback; any failure reaches onFailure as an ApiError with
        // code 401 and the raw response text, whatever the actual failure was.
        http.AsyncRequest(url, ((success, jsonResponse) =>
        {
            if (success)
            {
                if (onSuccess != null)
                {
                    onSuccess.Invoke(jsonResponse);
                }
            }
            else
            {
               if (onFailure != null)
               {
                   onFailure.Invoke(new ApiError(401, jsonResponse));
               }
            }
        }), onFailure, paramters, requestType);
    }

    private void LogError(string url, Dictionary<string, string> param, ApiError error) 
    {
    }
}
