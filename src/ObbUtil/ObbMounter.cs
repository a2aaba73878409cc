/*
 * Mounts, unmounts and queries OBB files by calling a Java object through Unity's JNI bridge, and
 * routes each asynchronous state change back to a C# delegate. A single persistent ObbMounter
 * creates the Java object in Awake and hands it the handler method name and the argument
 * delimiter. Each mount or unmount request borrows an ObbProxy child, whose GameObject name is
 * sent with the call. That proxy later invokes the stored callback and frees itself. If the Java
 * call returns false, the proxy is released at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObbUtil
{
    public class ObbMounter : MonoBehaviour
    {
        public const int ERROR_ALREADY_MOUNTED = 24;

        public const int ERROR_COULD_NOT_MOUNT = 21;

        public const int ERROR_COULD_NOT_UNMOUNT = 22;

        public const int ERROR_INTERNAL = 20;

        public const int ERROR_NOT_MOUNTED = 23;

        public const int ERROR_PERMISSION_DENIED = 25;

        public const int MOUNTED = 1;

        public const int UNMOUNTED = 2;

        public const char ARGS_DELIMITER = ',';

        /// <summary>
        /// Set by Awake of the first instance. The Instance getter checks it so that a second
        /// plugin object is never created.
        /// </summary>
        private static ObbMounter _instance;

        private AndroidJavaObject obbMounting;

        private List<ObbProxy> obbProxies = new List<ObbProxy>();

        public static ObbMounter Instance
        {
            get
            {
                if (_instance == null)
                {
                    // AddComponent runs Awake immediately, so _instance is already assigned before
                    // the getter stores the same reference. DontDestroyOnLoad keeps this object
                    // and its proxy children across scene loads.
                    var gameObject = new GameObject("ObbUtilityPlugin");
                    DontDestroyOnLoad(gameObject);
                    _instance = gameObject.AddComponent<ObbMounter>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance != null)
            {
                // Destroys only this component, not its GameObject, so a duplicate never creates a
                // second Java object.
                Destroy(this);
            }
            else
            {
                _instance = this;
                obbMounting = new AndroidJavaObject("com.bratara.obbtest.ObbMounting", new object[0]);
                obbMounting.Call("initialize", new object[] {"OnObbStateChangeHandler", ARGS_DELIMITER.ToString()});
            }
        }

        public bool MountObb(string rawPath, string key, OnObbStateChanged callback)
        {
            var proxy = GetNextProxy(callback);
            // A zero raw pointer means the Java object is unusable. The && then short-circuits to
            // false without calling Java.
            var called = (obbMounting.GetRawObject() != IntPtr.Zero)
                       && obbMounting.Call<bool>("mountObb", new object[] {rawPath, key, proxy.name});
            // No handler message will free the proxy after a failed call, so it is released here
            // instead.
            if (!called)
            {
                proxy.inUse = false;
            }
            return called;
        }

        public bool UnmountObb(string rawPath, bool force, OnObbStateChanged callback)
        {
            // Returns false without taking a proxy when the path is not reported as mounted.
            if (!IsObbMounted(rawPath))
            {
                return false;
            }
            var proxy = GetNextProxy(callback);
            var called = (obbMounting.GetRawObject() != IntPtr.Zero)
                       && obbMounting.Call<bool>("unmountObb", new object[] {rawPath, force, proxy.name});
            if (!called)
            {
                proxy.inUse = false;
            }
            return called;
        }

        public bool IsObbMounted(string rawPath)
        {
            return (obbMounting.GetRawObject() != IntPtr.Zero)
                   && obbMounting.Call<bool>("isObbMounted", new object[] {rawPath});
        }

        public string GetMountedObbPath(string rawPath)
        {
            return (obbMounting.GetRawObject() != IntPtr.Zero)
                       ? obbMounting.Call<string>("getMountedObbPath", new object[] {rawPath})
                       : null;
        }

        public string GetDebugInfo()
        {
            return "Unity proxies: " + obbProxies.Count + ". Java proxies: "
                   +
                   ((obbMounting.GetRawObject() != IntPtr.Zero)
                        ? obbMounting.Call<int>("getNumProxies", new object[0]).ToString()
                        : string.Empty);
        }

        /// <summary>
        /// Reuses the first free proxy. Otherwise it creates one named by the current count: with
        /// two busy proxies, it adds OBBProxyObj_2. A new proxy starts with inUse already true from
        /// its field initializer.
        /// </summary>
        private ObbProxy GetNextProxy(OnObbStateChanged callback)
        {
            foreach (var proxy in obbProxies)
            {
                if (proxy.inUse)
                {
                    continue;
                }
                proxy.callback = callback;
                proxy.inUse = true;
                return proxy;
            }
            var gameObject = new GameObject("OBBProxyObj_" + obbProxies.Count);
            gameObject.transform.parent = transform;
            var item = gameObject.AddComponent<ObbProxy>();
            item.callback = callback;
            obbProxies.Add(item);
            return item;
        }

        private void OnDestroy()
        {
            if (obbMounting != null && obbMounting.GetRawObject() != IntPtr.Zero)
            {
                obbMounting.Dispose();
            }
        }

        public delegate void OnObbStateChanged(string path, int state);
    }
}
