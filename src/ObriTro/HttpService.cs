using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityExtensions;

namespace ObriTro
{
    /// <summary>
    /// Runs queued GET and POST tasks one at a time, in the order they were added, from a single
    /// coroutine.
    /// </summary>
    public class HttpService : CSingleton
    {
        private Queue<HttpTask> m_taskQueue = new Queue<HttpTask>();
        private bool m_idle = true;

        public HttpService()
        {
        }

        void Awake()
        {
        }

        /// <summary>
        /// GET request to server. Use this if you called the method for only getting information from server.
        /// 
        /// How to use:
        /// Service.Get<HttpService>().GET("http://server/getUserById?query={id: 'aaa111'}", HouseConsts.SERVER_TAG_GET_USER_BY_ID, ServerType.ObriTro, RequestGetUserCallback);
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="tag">Tag of this request. It will help to distinguish different rquests when the callback is called.</param>
        /// <param name="sType">Server Type.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="retry">If set to <c>true</c> retry.</param>
        /// <param name="showError">If set to <c>true</c> show error.</param>
        /// <param name="waitMeta">If set to <c>true</c> wait meta.</param>
        public HttpTask GET(string url, int tag, ServerType sType, BELRENEXAction callback = null, bool retry = false, bool showError = false, bool waitMeta = false)
        {
            // When offline, no task is queued and null is returned, so the callback never fires.
            // Callers must handle a null result.
            if (ObriTroUtilities.IsNetworkNotAvailable())
            {
                return null; // Determine when there is no response. When there is no network, it will wait forever.
            }
            HttpTask task = new HttpTask(ProcessUrl(url), tag, sType, callback, retry, showError, waitMeta);
            m_taskQueue.Enqueue(task);

            D.Warn(m_taskQueue.Count + " server calls in the queue", false);
            // m_idle is cleared before the coroutine starts, so only one drain loop runs. Later
            // calls only enqueue, and the running loop picks them up.
            if (m_idle)
            {
                m_idle = false;
                this.StartTask(ProcessHttpTaskQueue());
            }
            return task;
        }

        /// <summary>
        /// POST request to server. use this if you need sending some information to server.
        /// 
        /// How to use:
        /// Service.Get<HttpService>().POST("http://server/postplaydata", JSON_STRING_HERE, HouseConsts.SERVER_TAG_PUT_PLAY_DATA, ServerType.ObriTro, RequestPostDataCallback);
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="postData">Post data.</param>
        /// <param name="tag">Tag of this request. It will help to distinguish different rquests when the callback is called.</param>
        /// <param name="sType">Server Type.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="retry">If set to <c>true</c> retry.</param>
        /// <param name="showError">If set to <c>true</c> show error.</param>
        /// <param name="waitMeta">If set to <c>true</c> wait meta.</param>
        public HttpTask POST(string url, string postData, int tag, ServerType sType, BELRENEXAction callback = null, bool retry = false, bool showError = false, bool waitMeta = false)
        {
            if (ObriTroUtilities.IsNetworkNotAvailable())
            {
                return null; // Determine when there is no response. When there is no network, it will wait forever.
            }
            D.Error(url, false);
            HttpTask task = new HttpTask(ProcessUrl(url), postData, tag, sType, callback, retry, showError, waitMeta);
            m_taskQueue.Enqueue(task);
            D.Warn(m_taskQueue.Count + " server calls in the queue", false);
            if (m_idle)
            {
                m_idle = false;
                this.StartTask(ProcessHttpTaskQueue());
            }
            return task;
        }

        /// <summary>
        /// Uploads data(zip,json file) from file.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="postJson">Post json</param>
        /// <param name="filePaths">File paths list</param>
        public void UploadFile(string url, List<string> filePaths, Dictionary<string, string> postJson)
        {
            // Every existing file is attached as application/zip under its own file name. Paths
            // that don't exist are skipped without notice. The upload result is only logged and no
            // callback is invoked.
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> kvp in postJson)
            {
                form.AddField(kvp.Key, kvp.Value);
            }

            foreach (string filePath in filePaths)
            {
                FileInfo fi = new FileInfo(filePath);
                if (fi.Exists)
                {
                    byte[] filedata = File.ReadAllBytes(filePath);
                    form.AddBinaryData(fi.Name, filedata, fi.Name, "application/zip");
                }
            }
            
            this.StartTask(UploadFileCoroutine(url, form));
        }

        /// <summary>
        /// The task stays at the head until it finishes, so Count includes the running request. It
        /// is dequeued only after UntilDone completes.
        /// </summary>
        private IEnumerator ProcessHttpTaskQueue()
        {
            while (m_taskQueue.Count > 0 && !m_idle)
            {
                HttpTask task = m_taskQueue.Peek();
                task.StartRequest();
                yield return task.UntilDone;
                m_taskQueue.Dequeue();
            }
            // Set only after the queue is empty, so the next GET or POST starts a fresh drain
            // loop.
            m_idle = true;
        }

        private IEnumerator UploadFileCoroutine(string url, WWWForm form)
        {
            using (WWW www = new WWW(url, form))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    D.Log("File uploaded", false);
                }
                else
                {
                    D.Log("File upload failed", false);
                }
            }
        }

        /// <summary>
        /// Every queued URL passes through here before its task is built.
        /// </summary>
        private string ProcessUrl(string url)
        {
            return url;
        }
    }
}
