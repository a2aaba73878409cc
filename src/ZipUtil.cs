/*
 * Calls the Java class com.tsw.zipper through AndroidJavaClass to zip and unzip. Unzip blocks: it
 * attaches the thread to JNI, logs any failure through android.util.Log, rethrows it and always
 * detaches. UnzipAsync makes one persistent ZipListener object, stores callbacks under the zip
 * path and starts the native unzip; a callback later runs only when a message equal to that path
 * reaches UnzipEnded or UnzipError.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ZipAsyncHandler : MonoBehaviour
{
    /// <summary>
    /// Keyed by zip path; registering the same path again replaces both earlier callbacks.
    /// </summary>
    private Dictionary<string, Action> handles = new Dictionary<string, Action>();
    private Dictionary<string, Action> errorHandlers = new Dictionary<string, Action>();

    public void SetHandlers(string zipFile, Action handler, Action errorHandler)
    {
        handles[zipFile] = handler;
        errorHandlers[zipFile] = errorHandler;
    }

    public void UnzipEnded(string message)
    {
        // Unknown messages are ignored, and entries are not removed after use.
        if (handles.ContainsKey(message))
            handles[message]();
    }

    public void UnzipError(string message)
    {
        if (errorHandlers.ContainsKey(message))
            errorHandlers[message]();
    }
}

public static class ZipUtil
{
    private static ZipAsyncHandler handler;

    public static void Unzip(string zipFilePath, string location)
    {
        // Paired with DetachCurrentThread in the finally block so the thread is detached on
        // success and failure alike.
        AndroidJNI.AttachCurrentThread();
        try
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.tsw.zipper"))
                cls.CallStatic("unzip", zipFilePath, location);
        }
        catch (Exception e)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("android.util.Log"))
                cls.CallStatic<int>("e", "ZipUtil", "unzip failed: " + e.Message);
            // Rethrows the original exception after logging, so the caller still sees the failure.
            throw;
        }
        finally 
        {
            AndroidJNI.DetachCurrentThread();
        }
    }

    public static void UnzipAsync(string zipFilePath, string location, Action callback, Action errorCallback)
    {
        if (handler == null)
        {
            // Built only on the first call; DontDestroyOnLoad keeps it alive across scene loads so
            // pending callbacks survive.
            handler = new GameObject("ZipListener").AddComponent<ZipAsyncHandler>();
            GameObject.DontDestroyOnLoad(handler);
        }

        handler.SetHandlers(zipFilePath, callback, errorCallback);
        using (AndroidJavaClass cls = new AndroidJavaClass("com.tsw.zipper"))
            cls.CallStatic("unzipAsync", zipFilePath, location);
    }

    public static void Zip(string zipFileName, params string[] files)
    {
        using (AndroidJavaClass cls = new AndroidJavaClass("com.tsw.zipper"))
            cls.CallStatic("zip", zipFileName, files);
    }
}
