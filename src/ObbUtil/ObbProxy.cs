/*
 * Receives one state-change message for a pending OBB request, splits it into a path and an
 * integer state, and passes both to the stored callback.
 */
using System;
using UnityEngine;

namespace ObbUtil
{
    public class ObbProxy : MonoBehaviour
    {
        public ObbMounter.OnObbStateChanged callback;

        /// <summary>
        /// Starts true, so a proxy is reserved as soon as GetNextProxy creates it. Only a message
        /// that parses fully sets it to false, which makes the proxy reusable.
        /// </summary>
        public bool inUse = true;

        public void OnObbStateChangeHandler(string delimString)
        {
            if (!delimString.Contains(','.ToString()))
            {
                Debug.LogError("ObbUtilityPlugin received improperly formatted data.");
                return;
            }
            // The delimiter here is fixed to ',', matching ObbMounter.ARGS_DELIMITER. A path that
            // itself contains a comma splits into more than two parts and is rejected below.
            var strArray = delimString.Split(new[] {','});
            if (strArray.Length != 2)
            {
                Debug.LogError("ObbUtilityPlugin received an invalid number of arguments in its callback. Got: "
                               + strArray.Length + " Expected: 2");
                return;
            }
            var path = strArray[0];
            var rslt = -1;
            Int32.TryParse(strArray[1], out rslt);
            if (rslt == -1)
            {
                Debug.LogError("ObbUtilityPlugin was unable to parse the status code.");
                return;
            }
            if (callback != null)
            {
                callback(path, rslt);
            }
            inUse = false;
        }
    }
}
