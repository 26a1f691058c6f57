/*
 * Runs one HTTP request as a coroutine and turns the reply into an HttpResponse that is handed to
 * a callback. HttpService's queue calls StartRequest and then yields UntilDone, which finishes
 * only once EndRequest clears m_requesting. Request compresses POST bodies, adds server-specific
 * headers or checksums and waits with a stall-based timeout. It then validates and decodes the
 * reply according to ServerType and routes failures through HandleError or HandleTimeout. Static
 * events let any listener observe every task's start, success, failure and forced-update signal,
 * and the static salt is shared by all tasks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using Ionic.Zlib;

namespace ObriTro
{
    public class HttpTask
    {
        /// <summary>
        /// For ObriTro servers, a reply counts as valid only when this is set and the GB_CHECKSUM
        /// response header matches.
        /// </summary>
        public static string security_salt = null;
        public static string e_token = null;

        /// <summary>
        /// These backing delegates for the static events below are shared by every task, so a
        /// subscriber hears all requests, not just one.
        /// </summary>
        private static BELRENEXAction s_requestStarted;
        private static BELRENEXAction s_requestFailed;
        private static BELRENEXAction s_requestSucceed;
        private static BELRENEXAction s_forceUpdateRequired;

        #region Event

        public static event BELRENEXAction OnHttpRequestStarted
        {
            // On a static accessor, Synchronized locks on the type, so concurrent subscribe and
            // unsubscribe calls cannot lose a handler while the delegate is rebuilt.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                s_requestStarted = (BELRENEXAction)System.Delegate.Combine(s_requestStarted, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                s_requestStarted = (BELRENEXAction)System.Delegate.Remove(s_requestStarted, value);
            }
        }

        public static event BELRENEXAction OnHttpRequestFailed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                s_requestFailed = (BELRENEXAction)System.Delegate.Combine(s_requestFailed, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                s_requestFailed = (BELRENEXAction)System.Delegate.Remove(s_requestFailed, value);
            }
        }

        public static event BELRENEXAction OnHttpRequestSucceed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                s_requestSucceed = (BELRENEXAction)System.Delegate.Combine(s_requestSucceed, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                s_requestSucceed = (BELRENEXAction)System.Delegate.Remove(s_requestSucceed, value);
            }
        }

        public static event BELRENEXAction OnForceUpdateRequired
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                s_forceUpdateRequired = (BELRENEXAction)System.Delegate.Combine(s_forceUpdateRequired, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                s_forceUpdateRequired = (BELRENEXAction)System.Delegate.Remove(s_forceUpdateRequired, value);
            }
        }
        #endregion


        /// <summary>
        /// Lower bound, in seconds, on how long a request appears to take; see the padding in
        /// Request.
        /// </summary>
        private readonly float m_minTime = 0.4f;
        /// <summary>
        /// Seconds the download may go without any change in progress before it counts as timed
        /// out; it is not a cap on total time.
        /// </summary>
        private readonly float m_timeOut = 15.0f;

        private BELRENEXAction m_callback;
        private string m_requestUri;
        /// <summary>
        /// Filled from the SET-COOKIE response header when a reply arrives in time; stays null
        /// otherwise.
        /// </summary>
        private string m_cookie = null;
        private float m_requestTime = 0.0f;
        private RequestType m_requestType;
        private int m_tag;

        private HttpResponse m_responseObj = null;

        private ServerType m_serverType;
        private bool m_forceRetry;
        private bool m_showError;
        private bool m_waitMeta;

        /// <summary>
        /// Set to true in both constructors, so UntilDone waits even if it is read before
        /// StartRequest; only EndRequest clears it.
        /// </summary>
        private bool m_requesting = false;
        /// <summary>
        /// Stays null for GET tasks, so Request skips compression and the checksum for them.
        /// </summary>
        private byte[] m_postBytes;

        public HttpTask(string url, int tag, ServerType type, BELRENEXAction callback, bool retry, bool showError, bool waitMetaUpdated = false)
        {
            m_callback = callback;
            m_requestUri = url;
            m_requesting = true;
            m_requestType = RequestType.GET;
            m_tag = tag;
            m_serverType = type;
            m_forceRetry = retry;
            m_showError = showError;
            m_waitMeta = waitMetaUpdated;
        }

        public HttpTask(string url, string postData, int tag, ServerType type, BELRENEXAction callback, bool retry, bool showError, bool waitMetaUpdated = false)
            {
            m_callback = callback;
            m_requestUri = url;
            m_requesting = true;
            m_requestType = RequestType.POST;
            // postData must not be null, because Encoding.UTF8.GetBytes throws
            // ArgumentNullException on a null string.
            m_postBytes = Encoding.UTF8.GetBytes(postData);
            m_tag = tag;
            m_serverType = type;
            m_forceRetry = retry;
            m_showError = showError;

            m_waitMeta = waitMetaUpdated;
            }

        public string RequestUri
        {
            get {
                return m_requestUri;
                }
        }

        public string Cookie
            {
            get {
                return m_cookie;
                }
            }

        public Coroutine UntilDone
        {
            get { 
                // Each read wraps a fresh Requesting() poll in a new Task, so several waiters can
                // each read this and each gets its own poll of the same flag.
                Task task = Task.Create(Requesting());
                return task.UntilDone;
            }
        }

        public HttpResponse Response
        {
            get { 
                return m_responseObj; 
            }
        }

        public void StartRequest()
        {
            // The started event fires before the coroutine is created, so listeners see it even
            // for requests that later time out.
            UnityExtensions.DelegateExtensions.InvokeEvent(s_requestStarted);
            // The returned Task is not kept; completion is observed only through m_requesting, via
            // UntilDone.
            Task.Create(Request(m_requestUri, m_postBytes));
        }

        private IEnumerator Request(string url, byte[] postData = null)
        {
            Dictionary<string, string> header = new Dictionary<string, string>();
            // This header dictionary reaches the server only for POST; the GET branch below builds
            // the WWW from the URL alone.
            header.Add("Content-Type", "application/json");
            
            // The raw body is zlib-compressed, Base64-encoded and wrapped as a one-field JSON
            // object, so the bytes sent are the UTF-8 of {"GB_ZIP_DATA":"..."} rather than the
            // caller's JSON.
            if (postData != null)
            {
                byte[] compressed = ZlibStream.CompressBuffer(postData);
                string encodedStr = ObriTroUtilities.EncodeBytesToBase64(compressed);

                Dictionary<string, object> dictData = new Dictionary<string, object>();
                dictData.Add("GB_ZIP_DATA", encodedStr);
                string strPostData = JsonWriter.Serialize(dictData);
                
                postData = Encoding.UTF8.GetBytes(strPostData);
            }

            if (m_serverType == ServerType.GameServer)
            {
                header.Add("GCLIENTID", ObriTroConstants.GameServerClientId);
            }
            else if (m_serverType == ServerType.ObriTro)
            {
                // The checksum covers the wrapped, compressed body, not the original post data. It
                // is appended with an ampersand, which assumes the URL already has a query string.
                if (postData != null && HttpTask.security_salt != null)
                {
                    url += "&GB_CHECKSUM=" + ObriTroUtilities.calculateServerChecksum(postData, HttpTask.security_salt);
                }
            }

            WWW www = null;
            if (m_requestType == RequestType.GET)
            {
                www = new WWW(url);
            }
            else
            {
                www = new WWW(url, postData, header);
            }

            using (www)
            {
                float startTime = Time.time;
                float unChangeTime = 0.0f;
                float previousProgress = 0.0f;
                float progress = 0.0f;

                while (!www.isDone && unChangeTime < m_timeOut)
                {
                    progress = www.progress;

                    if (previousProgress != progress)
                    {
                        unChangeTime = 0.0f;
                        previousProgress = progress;
                    }
                    else
                    {
                        unChangeTime += Time.deltaTime;
                    }

                    yield return null;
                }

                // Measured in game time, so Time.timeScale affects both this figure and the
                // padding wait below.
                m_requestTime = Time.time - startTime;

                if (m_requestTime < m_minTime)
                {
                    // Pads short requests up to m_minTime. A request taking 0.25 s waits another
                    // 0.15 s.
                    yield return new WaitForSeconds(m_minTime - m_requestTime);
                }

                if (unChangeTime < m_timeOut)
                {
                    if (www.responseHeaders.ContainsKey("SET-COOKIE"))
                    {
                        m_cookie = www.responseHeaders["SET-COOKIE"];
                    }

                    bool validResponse = false;
                    // An empty error string means the transfer itself succeeded; whether the reply
                    // is valid still depends on the server type below.
                    if (string.IsNullOrEmpty(www.error))
                    {
                        if (m_serverType == ServerType.ObriTro)
                        {
                            if (HttpTask.security_salt != null)
                            {
                                // The checksum is computed over the raw compressed reply bytes,
                                // before decompression.
                                string computed = ObriTroUtilities.calculateServerChecksum(www.bytes, HttpTask.security_salt);
                                if (www.responseHeaders.ContainsKey("GB_CHECKSUM"))
                                {
                                    string checksum = www.responseHeaders["GB_CHECKSUM"];
                                    validResponse = computed.Equals(checksum);
                                } 
                            }
                        }
                        else
                        {
                            // Other servers don't perform any validation
                            validResponse = true;
                        }
                    }

                    if (validResponse)
                    {
                        bool waitForCallback = false;
                        if (m_serverType == ServerType.ObriTro)
                        {
                            try
                            {
                                // ObriTro replies are zlib-compressed JSON. If parsing or the
                                // version check throws, the reply is replaced with an UNKNOWN
                                // status and processing continues below.
                                string uncompressed = ZlibStream.UncompressString(www.bytes);
                                // The deserialized GameServerResponse<MetaManager> is stored in
                                // m_responseObj, so it is an HttpResponse that also carries
                                // config_data and the meta and sync checks used below.
                                var response = JsonReader.Deserialize<GameServerResponse<MetaManager>>(uncompressed);
                                m_responseObj = response;
                                m_responseObj.ResponseData = uncompressed;
                                m_responseObj.ServerType = m_serverType;
                                
                                bool requireUpdate = false;
                                if (response.config_data != null)
                                {
                                    // check Force Update
                                    if (!string.IsNullOrEmpty(response.config_data.live_version))
                                    {
                                        // System.Version compares component by component and ranks
                                        // a missing component below any present one. So a bundle
                                        // version of "1.2" is older than a live version of "1.2.0"
                                        // and triggers the update path.
                                        var currentVersion = new System.Version(UtilityBinding.getBundleVersion());

                                        var supportedVersion = new System.Version(response.config_data.live_version);

                                        if (currentVersion < supportedVersion)
                                        {
                                            requireUpdate = true;
                                            UnityExtensions.DelegateExtensions.InvokeEvent(s_forceUpdateRequired);
                                            // The coroutine ends here without EndRequest, so
                                            // neither the callback nor the success or failure
                                            // event runs for this request, and m_requesting stays
                                            // true; the force-update event is the only signal.
                                            yield break;
                                        }
                                    }
                                }

                                if (!requireUpdate)
                                {
                                    // The result of CheckMetaFiles decides below whether
                                    // completion waits for MetaManager.OnMetaUpdated.
                                    waitForCallback = response.CheckMetaFiles();

                                    response.CheckSyncData();
                                }
                            }
                            catch
                            {
                                Debug.Log("Error deserializing " + url + " response: " + www.text);
                                // A parse failure leaves waitForCallback false, so the request
                                // still ends through EndRequest(true), carrying this UNKNOWN
                                // status.
                                m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "Server not available!\nPlease try again");
                            }
                        }
                        else
                        {
                            string data;
                            if (m_serverType == ServerType.GameServer)
                            {
                                // GameServer replies are zlib-compressed; other non-ObriTro
                                // servers are read as plain text.
                                data = ZlibStream.UncompressString(www.bytes);
                            }
                            else
                            {
                                data = www.text;
                            }
                            m_responseObj = new HttpResponse();
                            m_responseObj.ResponseData = data;
                            m_responseObj.ServerType = m_serverType;
                            m_responseObj.Status = StatusCode.SUCCESS;
                        }

                        // Recorded on every valid reply, including the fallback one from the
                        // catch, before print() is called.
                        m_responseObj.url = url;
                        if (postData != null)
                        {
                            m_responseObj.post_data = Encoding.UTF8.GetString(postData);
                        }
                        m_responseObj.print();

                        // Completion is deferred only when the caller asked to wait for meta data
                        // and CheckMetaFiles reported pending work; otherwise the request ends
                        // now.
                        if (m_waitMeta && waitForCallback)
                        {
                            MetaManager.OnMetaUpdated += OnMetaUpdated;
                        }
                        else
                        {
                            EndRequest(true);
                        }
                    }
                    else
                    {
                        Debug.Log("Request Failed For URL " + url);
                        Debug.Log("Error is " + www.error);
                        // Error with response body
                        m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "Server not available!\nPlease try again");

                        if (www.responseHeaders.ContainsKey("HTTP_CODE"))
                        {
                            // The HTTP_CODE header value is parsed as an integer and cast directly
                            // to StatusCode, replacing UNKNOWN. Example: a header of "500" becomes
                            // (StatusCode)500, which HandleError then compares with Forbidden.
                            m_responseObj.Status = (StatusCode)int.Parse(www.responseHeaders["HTTP_CODE"]);
                        }

                        if (www.responseHeaders.ContainsKey("STATUS"))
                        {
                            m_responseObj.Message = www.responseHeaders["STATUS"];
                        }
                        

                        HandleError();
                    }
                }
                else
                {
                    // A stalled request gets an UNKNOWN status whose message is a small JSON
                    // object rather than plain text.
                    m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "{\"status\":\"Time out\"}");
                    HandleTimeout();
                }
            }
        }

        private void OnMetaUpdated()
        {
            // meta update is done, response.
            EndRequest(true);
            // Unsubscribing keeps later meta updates from ending this task again.
            MetaManager.OnMetaUpdated -= OnMetaUpdated;
        }

        private IEnumerator Requesting()
        {
            // Polls once per frame; this is the loop that UntilDone waits on.
            while (m_requesting)
            {
                yield return null;
            }
        }

        private void EndRequest(bool success)
        {
            // Cleared first, so waiters on UntilDone finish on their next poll even if the
            // callback throws.
            m_requesting = false;

            // The callback receives the response, the request tag and this task; the global
            // success or failure event fires only after it returns.
            UnityExtensions.DelegateExtensions.InvokeEvent(m_callback, m_responseObj, m_tag, this);

            if (success)
            {
                UnityExtensions.DelegateExtensions.InvokeEvent(s_requestSucceed);
            }
            else
            {
                UnityExtensions.DelegateExtensions.InvokeEvent(s_requestFailed);
            }
        }

        private void HandleTimeout()
        {
            // With showError or retry set, a timeout ends nothing here: no callback runs, no
            // failed event fires, and m_requesting stays true.
            if (m_showError || m_forceRetry)
            {
                return;
            }
            else
            {
                EndRequest(false);
            }
        }

        private void HandleError()
        {
            // With no network and showError set, the task is left open, as in HandleTimeout;
            // without showError it falls through to the status checks.
            if (ObriTroUtilities.IsNetworkNotAvailable())
            {
                if (m_showError)
                    return;
            }
            if (m_responseObj.Status == StatusCode.Forbidden) // session is not valid
            {
                // A Forbidden reply outside the start scene, while the session is not yet marked
                // invalid, is only logged and the task stays open. In the start scene, or once the
                // session is invalid, the task fails at once.
                if (Service.Get<SceneService>().CurrentScene != Service.Get<SceneService>().StartScene && !PlayerStatus.SessionInvalid)
                {
                    Debug.Log("Error and session is not valid. show a popup");
                }
                else
                {
                    EndRequest(false);
                }
            }
            else
            {
                // Any other error ends as a failure only when neither retry nor showError is set.
                if (m_forceRetry || m_showError)
                {
                    return;
                }
                else
                {
                    EndRequest(false);
                }
            }
        }
    }
}
