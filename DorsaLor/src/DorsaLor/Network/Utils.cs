/*
 * Collects network helpers: taking the player id out of a character id, parsing integers in a
 * given base, a wrapper around UnityWebRequest, and a per-region latency meter. A Request is built
 * for a URL or an asset bundle, then either started with Send and polled through IsDone, or run
 * with SendAndWait as a coroutine. Both routes end in Failed or Ok, which set the status and, on
 * success, bind Data to the request. RequestData then reads the body as JSON, text, bytes or an
 * asset bundle. PingHelper runs one coroutine per region and keeps a rolling average for each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Networking;

namespace DorsaLor.Network
{
    public static class Utils
    {
        /// <summary>
        /// Default number of seconds SendAndWait waits; dividing it by WAITING_TIME gives the
        /// number of 0.2 s polls.
        /// </summary>
        private const float DEF_TIMEOUT = 15f;
        private const float WAITING_TIME = 0.2f;
        private const string c_CharIdSeparator = "_*_";

        /// <summary>
        /// A character id is the player id, "_*_" and the character's own part; an id without the
        /// separator is returned whole.
        /// </summary>
        public static string GetPlayerId(string charId)
        {
            if (string.IsNullOrEmpty(charId))
                return charId;
            int index = charId.IndexOf(c_CharIdSeparator, StringComparison.Ordinal);
            // For "p1_*_7", IndexOf returns 2 and the result is "p1"; the ordinal search ignores
            // culture.
            return index < 0 ? charId : charId.Substring(0, index);
        }

        public static int HexToInt(string value, int fromBase)
        {
            // Surrounding whitespace is trimmed first, so " ff " with base 16 gives 255.
            // Convert.ToInt32 accepts only bases 2, 8, 10 and 16, and throws on text that does not
            // parse.
            return Convert.ToInt32(value.Trim(), fromBase);
        }

        public class Request
        {
            public enum Status
            {
                NONE,
                OK,
                FAILED,
            }

            /// <summary>
            /// Stays NONE until the request ends, then becomes OK or FAILED; IsOk reads it.
            /// </summary>
            private Status m_Status;
            private RequestData m_Data;

            /// <summary>
            /// For URL requests this is null until Send or SendAndWait creates a GET. The
            /// asset-bundle constructor creates it at once and leaves Url null.
            /// </summary>
            private UnityWebRequest www;
            
            private string m_Error = string.Empty;

            public Request(string url)
            {
                Url = url;
            }

            private Request(string url, uint version, uint crc)
            {
                www = UnityWebRequest.GetAssetBundle(url, version, crc);
            }

            public RequestData Data
            {
                get
                {
                    // Before Ok runs, reading Data still wraps the current request, so getting a
                    // value here does not by itself mean success.
                    return m_Data ?? (m_Data = new RequestData(www));
                }
                private set { m_Data = value; }
            }

            public string Url { get; private set; }

            /// <summary>
            /// Unity uses version to cache the bundle and crc to check its contents.
            /// </summary>
            public static Request GetAssetBundle(string url, uint version, uint crc, float timeOut = DEF_TIMEOUT)
            {
                return new Request(url, version, crc);
            }

            public void Send()
            {
                if (www == null)
                {
                    www = UnityWebRequest.Get(Url);
                }
                
                // Both headers ask any cache on the way not to return a stored copy.
                www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
                www.SetRequestHeader("Pragma", "no-cache");
                // SendWebRequest returns at once; the caller learns the outcome only by polling
                // IsDone.
                www.SendWebRequest();
            }

            public bool IsDone
            {
                get
                {
                    
                    // A Request built from a URL but never sent has no request yet, so IsDone
                    // reports it as finished and failed with "err_init".
                    if (www == null)
                    {
                        Failed("err_init");
                        return true;
                    }

                    if (www.isDone)
                    {
                        // Done runs only on the first IsDone read after completion, because it
                        // moves the status off NONE.
                        if (m_Status == Status.NONE)
                        {
                            Done();
                        }
                    }

                    return www.isDone;
                }
            }

            public void Abort()
            {
                if (www != null && !www.isDone)
                {
                    www.Abort();
                }
            }

            private void Done()
            {
                // Only connection-level errors count as failure. An HTTP error status such as 404
                // still ends as OK, and ResponseCode gives that status.
                if (www.isNetworkError)
                {
                    Failed(www.error);
                }
                else
                {
                    Ok();
                }
            }

            public void Dispose()
            {
                if (www != null)
                {
                    // Any exception thrown by Dispose is caught and ignored.
                    try
                    {
                        www.Dispose();
                    }
                    catch (Exception e)
                    {
                        
                    }
                }
            }
            
            public float Progress
            {
                get {
                    // Reports 0 before a request exists; otherwise it is Unity's download fraction
                    // from 0 to 1.
                    return www == null ? 0 : www.downloadProgress;
                }
            }

            public IEnumerator SendAndWait(float timeOut = DEF_TIMEOUT)
            {
                if (www == null)
                {
                    www = UnityWebRequest.Get(Url);
                }
                
                www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
                www.SetRequestHeader("Pragma", "no-cache");
                www.SendWebRequest();
                
                // With the defaults, 15 / 0.2 gives about 75 ticks. The loop decrements before
                // checking, so it gives up after roughly 15 seconds of 0.2 s waits.
                int ticks = (int)(timeOut / WAITING_TIME);

                while (!www.isDone)
                {
                    ticks--;
                    if (ticks <= 0)
                    {
                        // A timeout leaves IsOk false and Error set to "timeout".
                        www.Dispose();
                        Failed("timeout");
                        yield break;
                    }

                    yield return new WaitForSeconds(WAITING_TIME);
                }
                
                if (www.isNetworkError)
                {
                    Failed(www.error);
                }
                else
                {
                    // Keeps the request, so Data reads from it and can yield an asset bundle.
                    Ok();
                }
            }

            private void Failed(string msg)
            {
                m_Status = Status.FAILED;
                m_Error = msg;
            }

            private void Ok()
            {
                m_Status = Status.OK;
                Data = new RequestData(www);
            }
            
            private void Ok(DownloadHandler data)
            {
                m_Status = Status.OK;
                Data = new RequestData(data);
            }

            public bool IsOk
            {
                get { return m_Status == Status.OK; }
            }

            public string Error
            {
                get { return m_Error; }
            }

            /// <summary>
            /// Gives -1 when there is no request, on a connection error, or if reading the code
            /// throws; otherwise it gives the HTTP status.
            /// </summary>
            public long ResponseCode
            {
                get
                {
                    if (www != null)
                    {
                        try
                        {
                            if (!www.isNetworkError)
                            {
                                return www.responseCode;
                            }
                        }
                        catch (Exception e)
                        {
                            return -1;
                        }
                    }

                    return -1;
                }
            }

            /// <summary>
            /// Wraps either a bare download handler or a whole request. AsJson and AsText read the
            /// request when one is set, while AsBytes reads the handler when one is set.
            /// </summary>
            public class RequestData
            {
                private DownloadHandler mData;
                private UnityWebRequest m_WWW;

                public RequestData(DownloadHandler data)
                {
                    mData = data;
                }

                public RequestData(UnityWebRequest www)
                {
                    m_WWW = www;
                }

                public AssetBundle AsAssetBundle()
                {
                    // Only a request made by GetAssetBundle has a bundle handler; a RequestData
                    // built from a handler always returns null here.
                    return m_WWW != null ? ((DownloadHandlerAssetBundle) m_WWW.downloadHandler).assetBundle : null;
                }

                public JSONNode AsJson(bool compressed = false)
                {
                    string data = m_WWW != null ? m_WWW.downloadHandler.text : mData.text;
                    // An empty body gives null, not an empty JSON node.
                    if (string.IsNullOrEmpty(data))
                    {
                        return null;
                    }

                    if (compressed)
                    {
                        try
                        {
                            // A compressed body is Base64 text. A truncated stream is logged and
                            // yields null; other exceptions propagate to the caller.
                            return JSONNode.LoadFromCompressedBase64(data);
                        }
                        catch (System.IO.EndOfStreamException e)
                        {
                            Debug.LogError($"RequestData.AsJson[compressed]: {e.StackTrace}");
                            return null;
                        }
                    }
                    
                    return JSONNode.Parse(data);
                }

                public JSONNode AsText()
                {
                    string data = m_WWW != null ? m_WWW.downloadHandler.text : mData.text;
                    return data;
                }

                public byte[] AsBytes()
                {
                    return mData == null ? m_WWW.downloadHandler.data : mData.data;
                }
            }
        }
        
        public class PingHelper
        {
            public const int Latency_Min = 0;
            public const int Latency_Max = 100;
            public const int Latency_AveMax = 200;
            
            /// <summary>
            /// How many recent samples each region keeps for its average.
            /// </summary>
            private const int PINGS_COUNT = 20;

            /// <summary>
            /// Maps each region name to its recent ping times in milliseconds, oldest first.
            /// </summary>
            private Dictionary<string, List<int>> m_Pings = new Dictionary<string, List<int>>();
            private bool m_Running;

            /// <summary>
            /// The given MonoBehaviour hosts the four coroutines, so deactivating or destroying its
            /// object stops them. Samples from any earlier run are cleared first.
            /// </summary>
            public void StartPingingAllRegions(MonoBehaviour script)
            {
                m_Pings.Clear();
                m_Pings.Add("eu-west", new List<int>());
                m_Pings.Add("us-central", new List<int>());
                m_Pings.Add("brazil", new List<int>());
                m_Pings.Add("asia-south", new List<int>());
                m_Running = true;

                script.StartCoroutine(StartPing("eu-west", "eu.gameservers.example"));
                script.StartCoroutine(StartPing("us-central", "na.gameservers.example"));
                script.StartCoroutine(StartPing("brazil", "sa.gameservers.example"));
                script.StartCoroutine(StartPing("asia-south", "sasia.gameservers.example"));
            }

            public int GetPing(string region)
            {
                // Integer mean of the kept samples: 40, 50 and 61 give 151 / 3 = 50. An unknown
                // region, or one with no samples, gives 0.
                return m_Pings.ContainsKey(region) && m_Pings[region].Count > 0 ? m_Pings[region].Sum() / m_Pings[region].Count : 0;
            }
            
            public void StopPinging()
            {
                // Each ping loop checks this flag before its next ping and then ends; a ping
                // already in flight still completes and is recorded.
                m_Running = false;
            }

            private IEnumerator StartPing(string region, string host)
            {
                IPAddress[] ips = null;
                try
                {
                    ips = Dns.GetHostAddresses(host);
                }
                catch (SocketException e)
                {
                }

                // A failed DNS lookup ends this region's coroutine quietly, so its average stays
                // 0.
                if (ips == null)
                {
                    yield break;
                }

                string ip = null;
                // Only the first resolved address is pinged.
                foreach (var address in ips)
                {
                    try
                    {
                        ip = address.ToString();
                        break;
                    }
                    catch (SocketException e)
                    {
                        Debug.LogError($"StartPing: {e.StackTrace}");
                    }
                }

                if (ip == null)
                {
                    yield break;
                }

                // Latency_Max also serves as the cap on how many pings one run sends, here 100.
                int count = Latency_Max;
                while (m_Running && count > 0)
                {
                    count--;
                    Ping ping = new Ping(ip);
                    while (!ping.isDone)
                    {
                        // Yields PrefabManager's shared wait object between checks until the ping
                        // finishes.
                        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
                    }

                    m_Pings[region].Add(ping.time);
                    // Keeps only the newest PINGS_COUNT samples by dropping the oldest.
                    if (m_Pings[region].Count > PINGS_COUNT)
                    {
                        m_Pings[region].RemoveAt(0);
                    }
                }
            }
        }
    }
}
