/*
 * Runs HTTP requests as coroutines, with retries. A ServerRequest subclass either starts its WWW
 * in Run, or completes at once and returns false. The negotiator waits for the response, then
 * passes the bytes to SetData and Completed. On any error it resets the request and runs it again
 * after RetryWait seconds until Tries is used up. Subclasses learn the outcome through
 * CompletionSuccessfull or CompletionFailed. JsonRequest caches its response in PlayerPrefs by
 * type and version, and PngRequest decodes its response into a texture.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerRequestConstant
{
    public const int DefaultTries = 4;
    public const int defaultRetryWait = 3;
}

public class ServerRequest
{
    public WWW Www = null;
    public byte[] Data;

    public ServerRequestState State = ServerRequestState.Initial;

    /// <summary>
    /// Replaced by the remote value in the constructor.
    /// </summary>
    public int Tries = ServerRequestConstant.DefaultTries;
    public int RetryWait = ServerRequestConstant.defaultRetryWait;

    public ServerRequest()
    {
        // Remote config RequestRetryTimes, clamped to 0..5: e.g. 9 gives 5 and -1 gives 0.
        Tries = (int)FirebaseRemoteConfig.GetValue("RequestRetryTimes").LongValue;

        if (Tries < 0)
            Tries = 0;
        if (Tries > 5)
            Tries = 5;
    }

    /// <summary>
    /// Returning true lets a response that reported an error go on to SetData as if it had
    /// succeeded.
    /// </summary>
    public virtual bool HandleError()
    {
        return false;
    }

    public virtual void SetData(byte[] data)
    {
        // Null or empty bytes throw, which the negotiator treats as a failed attempt and retries.
        if (data == null || data.Length == 0)
        {
            throw new Exception("Empty data received");
        }
        Data = data;
    }

    public byte[] GetData()
    {
        return Data;
    }

    public virtual void Completed()
    {

    }

    /// <summary>
    /// True means Www was started and must be awaited; false means the request has already
    /// completed.
    /// </summary>
    public virtual bool Run()
    {
        return true;
    }

    /// <summary>
    /// Tries is left alone, so the count goes on falling across retries.
    /// </summary>
    public virtual void Reset()
    {
        Data = null;
        State = ServerRequestState.Initial;
    }
}

public class JsonRequest<T> : ServerRequest
{
    protected string m_Url;
    protected string m_IniJson;

    protected string m_Version;
    protected string m_Json = string.Empty;
    protected T m_T = default(T);

    public JsonRequest(string url, string json, string version)
    {
        m_Url = url;
        m_IniJson = json;
        m_Version = version;
        Debug.Log("CTOR " + url + " " + version);
    }

    /// <summary>
    /// The key joins Json_, the type name and the version, so a new version never reads an older
    /// cache.
    /// </summary>
    protected void SaveCache(string json)
    {
        string key = "Json_" + typeof(T) + "_" + m_Version;

        Debug.Log("SAVE CACHE " + key);

        PlayerPrefs.SetString(key, json);
        PlayerPrefs.Save();
    }

    protected string GetCached()
    {
        string key = "Json_" + typeof(T) + "_" + m_Version;
        return PlayerPrefs.GetString(key, string.Empty);
    }

    /// <summary>
    /// A cached JSON for this version completes the request with no network call; Completed still
    /// parses it and writes it back.
    /// </summary>
    public override bool Run()
    {
        string cached = GetCached();

        if (cached != string.Empty)
        {
            Debug.Log("USE CACHE " + cached);

            // The JSON is handled as UTF-8 both ways.
            Data = System.Text.Encoding.UTF8.GetBytes(cached);
            State = ServerRequestState.Completed;
            Completed();
            return false;
        }

        WWWForm form = new WWWForm();
        form.AddField("text", m_IniJson);

        Www = new WWW(m_Url, form);
        return true;
    }

    /// <summary>
    /// Parsed into T with JsonUtility; the text is kept for GetJson.
    /// </summary>
    public override void Completed()
    {
        string s = System.Text.Encoding.UTF8.GetString(Data);

        m_T = JsonUtility.FromJson<T>(s);
        m_Json = s;

        SaveCache(s);
    }

    public T GetObject()
    {
        return m_T;
    }

    public string GetJson()
    {
        return m_Json;
    }

    public override void Reset()
    {
        base.Reset();
        m_T = default(T);
        m_Json = string.Empty;
    }
}

public class PngRequest : ServerRequest
{
    protected string m_Url;
    protected string m_Name;
    protected Texture2D m_Texture;

    public PngRequest(string url, string name)
    {
        m_Url = url;
        m_Name = name;
    }

    public override bool Run()
    {
        Www = new WWW(m_Url);
        return true;
    }

    public string GetName()
    {
        return m_Name;
    }

    public override void Completed()
    {
        // The 1x1 texture is resized to the image by LoadImageIntoTexture.
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Www.LoadImageIntoTexture(tex);
        Www.Dispose();
        tex.EncodeToPNG();

        tex.filterMode = FilterMode.Bilinear;
        tex.wrapMode = TextureWrapMode.Clamp;

        tex.Apply();

        m_Texture = tex;
    }

    public Texture2D GetTexture()
    {
        return m_Texture;
    }

    public override void Reset()
    {
        base.Reset();
        m_Texture = null;
    }

    public override string ToString()
    {
        return "Png file " + m_Url + " " + m_Name;
    }
}

public class UniversalServerNegotiator : MonoBehaviour
{

    public void Request(ServerRequest request)
    {
        // Reset runs first so a reused request starts from Initial with no data.
        request.Reset();
        // Run returns false when the request already completed without a network call, a success.
        if (request.Run())
        {
            Debug.Log("REQUEST " + request);
            StartCoroutine(RequestCoroutineMethod(request));
        }
        else
        {
            CompletionSuccessfull(request);
        }
    }

    /// <summary>
    /// Any exception from the error check, SetData or Completed marks the request Error.
    /// </summary>
    IEnumerator RequestCoroutineMethod(ServerRequest request)
    {
        Debug.Log(request.Www.url);
        yield return request.Www;

        try
        {
            if (request.Www.error != null && request.Www.error != string.Empty)
            {
                if (!request.HandleError())
                {
                    Debug.LogError("????");
                    throw new Exception("Receive error : " + request.Www.error);
                }
            }

            request.SetData(request.Www.bytes);
            request.Completed();

            request.State = ServerRequestState.Completed;
            CompletionSuccessfull(request);
        }
        catch (Exception ex)
        {
            Debug.Log("          Error : " + request.ToString() + " " + ex.Message);
            request.State = ServerRequestState.Error;
        }
        // The response has been read, so the request is released before any retry replaces it.
        request.Www.Dispose();

        if (request.State == ServerRequestState.Error)
        {
            Retry(request);
        }
    }

    /// <summary>
    /// With Tries at 2, the first failure leaves 1 and waits, the second leaves 0, and the third
    /// calls CompletionFailed, so there are up to three attempts in all.
    /// </summary>
    protected virtual void Retry(ServerRequest request)
    {


        if (request.Tries > 0)
        {
            Debug.Log("     Retry : " + request);
            request.Tries--;
            request.Reset();
            StartCoroutine(RetryCoroutineMethod(request));
        }
        else
        {
            CompletionFailed(request);
        }
    }

    IEnumerator RetryCoroutineMethod(ServerRequest request)
    {
        yield return new WaitForSeconds(request.RetryWait);
        Request(request);
    }

    /// <summary>
    /// Also called synchronously from Request when Run completed without a network call.
    /// </summary>
    protected virtual void CompletionSuccessfull(ServerRequest request)
    {

    }

    protected virtual void CompletionFailed(ServerRequest request)
    {

    }

}
