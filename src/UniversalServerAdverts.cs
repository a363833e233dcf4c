/*
 * Drives a two-stage download on top of UniversalServerNegotiator: a JSON request for a T, then
 * one PNG request for each image a subclass adds in RequestPngs. FixedUpdate polls the request
 * states rather than waiting for callbacks. When every image has arrived, it writes each one under
 * GetPersistentPath, stores the JSON under m_PrefsKey and calls DownloadedSuccessfull. An error, a
 * failed save or an exception clears both requests through Stop, which ends the polling.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UniversalServerAdverts<T> : UniversalServerNegotiator
{
    /// <summary>
    /// FixedUpdate does nothing while this is null.
    /// </summary>
    protected JsonRequest<T> m_JsonRequest = null;
    /// <summary>
    /// Null until the JSON has arrived; RequestPngs must create the list before it calls
    /// AddPngRequest.
    /// </summary>
    protected List<PngRequest> m_PngRequests = null;

    /// <summary>
    /// PlayerPrefs key under which the JSON is stored after a fully successful run.
    /// </summary>
    protected string m_PrefsKey;

    public UniversalServerAdverts(string prefsKey)
    {
        m_PrefsKey = prefsKey;
    }

    protected virtual void DownloadMainJson(string version)
    {

    }

    /// <summary>
    /// Returns null when the file is missing or cannot be decoded; any exception while reading also
    /// gives null.
    /// </summary>
    protected Texture2D LoadPersistentImage(string path)
    {
        Texture2D text2D = null;

        try
        {
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            if (File.Exists(path))
            {
                byte[] ba = File.ReadAllBytes(path);
                if (!tex.LoadImage(ba))
                {
                    throw new Exception("Cant load image " + path);
                }

                tex.EncodeToPNG();
                tex.filterMode = FilterMode.Bilinear;
                tex.wrapMode = TextureWrapMode.Clamp;

                tex.Apply();

                text2D = tex;
            }
        }
        catch (Exception e)
        {

        }

        return text2D;
    }

    protected void FixedUpdate()
    {

        try
        {
            if (m_JsonRequest != null)
            {
                // A request stays in Error only once its tries are spent, because Retry resets a
                // failed request to Initial before it waits.
                if (m_JsonRequest.State == ServerRequestState.Error)
                {
                    Debug.Log("Cant download json request so abort update " + this);
                    Stop();
                }
                else if (m_JsonRequest.State == ServerRequestState.Completed)
                {
                    if (m_PngRequests == null)
                    {
                        //json has been received and we can build our png requests
                        Debug.Log("PNGS " + this);

                        T objects = m_JsonRequest.GetObject();

                        // RequestPngs runs once per JSON, since this branch is skipped once
                        // m_PngRequests is set; the base version clears m_JsonRequest, which ends
                        // the run.
                        RequestPngs(objects);
                    }
                    else
                    {
                        //check pngs in request buffer

                        bool allFinished = true;
                        bool hasErrors = false;
                        // An empty list counts as all finished, so a JSON without images is stored
                        // at once.
                        foreach (PngRequest r in m_PngRequests)
                        {
                            if (r.State != ServerRequestState.Completed)
                            {
                                allFinished = false;
                            }

                            if (r.State == ServerRequestState.Error)
                            {
                                hasErrors = true;
                            }
                        }

                        if (hasErrors)
                        {
                            Debug.Log("Textures download has errors " + this);
                            Stop();
                        }
                        else if (allFinished)
                        {
                            Debug.Log("FULL OK " + this);

                            bool allSaved = false;
                            try
                            {
                                foreach (PngRequest r in m_PngRequests)
                                {
                                    // Saves the raw response bytes, not the decoded texture.
                                    SaveFile(GetPersistentPath(), r.GetData(), r.GetName() + ".png");
                                }
                                allSaved = true;
                            }
                            catch (Exception e)
                            {
                                allSaved = false;
                            }

                            // If any save fails, the run stops as on a download error; the next
                            // start tries again.
                            if (allSaved)
                            {
                                string jsonData = m_JsonRequest.GetJson();

                                // The JSON is written only after every image file has been saved.
                                PlayerPrefs.SetString(m_PrefsKey, jsonData);
                                PlayerPrefs.Save();

                                Debug.Log("FINISHED " + this + " " + m_PrefsKey);

                                DownloadedSuccessfull();
                            }
                            Stop();
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Stop();
        }

    }

    protected void Stop()
    {
        m_JsonRequest = null;
        m_PngRequests = null;
    }

    /// <summary>
    /// Starts the download at once through Request.
    /// </summary>
    protected void AddPngRequest(string url, string name)
    {
        PngRequest pr = new PngRequest(url, name);
        Request(pr);
        m_PngRequests.Add(pr);
    }

    protected virtual void RequestPngs(T objects)
    {
        Debug.Log("Json no requests for pngs" + this);
        m_JsonRequest = null;
    }

    protected virtual void DownloadedSuccessfull()
    {

    }

    protected virtual void SaveFile(string path, byte[] bytes, string name)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        File.WriteAllBytes(path + name, bytes);
    }

    /// <summary>
    /// Joined directly to each file name, so a returned path should end with a separator.
    /// </summary>
    protected virtual string GetPersistentPath()
    {
        return string.Empty;
    }
}
