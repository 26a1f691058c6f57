/*
 * Downloads a list of Downloader objects either one at a time or in batches, records each outcome
 * and reports progress and completion to an optional IMultiDownloader. It registers itself as each
 * Downloader's delegate, so results come back through DownloadSuccess and DownloadFailed, which
 * fill the completed and failed lists. SetParallelTask must run before StartDownloading to choose
 * batch mode, since the batch runner needs its MonoBehaviour. Failed downloads can be restarted
 * with resumeFailedRequest, which keeps earlier progress counts, or with retryFailedRequest, which
 * starts counting afresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ObriTro
{
    /*
     * Responsibility : Downloading multiple files through a a given list of downloaders and various things like get user informed
     * of any failed tasks, retry any failed task again. Once complete we can retrive status of success and faliures, we can 
     * restart download for the failed tasks*/
    public sealed class MultiDownloader : IDownloader
    {
        #region Fields

        /// <summary>
        /// This is the caller's list itself, not a copy; entries are removed from its front as
        /// downloads run, so the caller's list ends empty.
        /// </summary>
        [SerializeField] private List<Downloader> m_taskQueue;
        private IMultiDownloader m_delegate;
        private Task m_task;
        private List<Downloader> m_failedTask;
        private List<Downloader> m_completeTask;
        /// <summary>
        /// The denominator passed to DownloadProgress; it is set at construction and changed only
        /// by retryFailedRequest.
        /// </summary>
        private int m_totalTasks;
        /// <summary>
        /// Zero means sequential downloading; any positive value is the batch size.
        /// </summary>
        private int m_parallel_load;
        private MonoBehaviour m_mono;
        [SerializeField] private bool m_idle = true;  // If the queue of download is idle, that means it's not downloading

        #endregion Fields

        private MultiDownloader()
        {
        }

        public MultiDownloader(List<Downloader> p_tasks, IMultiDownloader d = null)
        {
            m_taskQueue = p_tasks;
            m_delegate = d;
            m_totalTasks = m_taskQueue.Count;
            m_task = null;
            m_parallel_load = 0;
        }

        #region Properties

        public int TotalTask
        {
            get { return m_totalTasks; }
        }

        #endregion Properties

        void Awake()
        {
        }

        // Set the count for parallel download and the MonoBehaviour that runs the coroutines
        public void SetParallelTask(int parallel_load, MonoBehaviour mono)
        {
            m_parallel_load = parallel_load;
            m_mono = mono;
        }

        public void SetDelegate(IMultiDownloader d)
        {
            m_delegate = d;
        }

        public Task StartDownloading(bool decompress = false)
        {
            // A finished run leaves m_task set, so calling this again returns the old Task without
            // restarting; resume and retry clear m_task first for that reason.
            if (m_idle && m_task == null)
            {
                m_idle = false;
                m_task = Task.Create(ProcessDownloadQueue(decompress));
            }
            return m_task;
        }

        public void Invalidate()
        {
            // Only the queue coroutine and the flags are reset; the completed and failed lists and
            // any remaining queue entries are kept.
            if (m_task != null)
            {
                m_task.Kill();
            }

            m_task = null;
            m_idle = true;
        }

        public Task resumeFailedRequest(bool decompress = false)
        {
            if (m_failedTask != null && m_failedTask.Count > 0)
            {
                if (m_task != null)
                {
                    m_task.Kill();
                }

                m_task = null;
                m_idle = true;

                // The failed list becomes the new queue while the completed entries and
                // m_totalTasks stay, so progress continues from the earlier counts. Example: of 10
                // downloads, 7 succeeded and 3 failed; resuming reports progress as 7 of 10,
                // rising toward 10.
                m_taskQueue = m_failedTask;
                m_failedTask = null;

                return StartDownloading(decompress);
            }
            return null;
        }

        public Task retryFailedRequest(bool decompress = false)
        {
            if (m_failedTask != null && m_failedTask.Count > 0)
            {

                if(m_completeTask != null)
                {
                    m_completeTask.Clear();
                }

                if (m_task != null)
                {
                    m_task.Kill();
                }

                m_task = null;
                m_idle = true;

                m_taskQueue = m_failedTask;
                m_failedTask = null;

                // Unlike resume, the completed entries are cleared and the total shrinks to the
                // failed count, so the same case of 3 failures out of 10 reports progress from 0
                // of 3.
                m_totalTasks = m_taskQueue.Count;

                return StartDownloading(decompress);
            }
            return null;
        }

        public int GetFailedCount()
        {
            if(m_failedTask != null) {
                return m_failedTask.Count;
            }
            return 0;
        }

        // New task to dowmloading and save file by using coroutine and delegate
        private IEnumerator ProcessDownloadQueue(bool decompress = false)
        {
            if(m_parallel_load == 0)    // Sequential
            {
                while (m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
                {
                    // The entry is removed only after its download finishes, and progress is
                    // reported after each one from the counts that the delegate callbacks have
                    // filled.
                    Downloader downloader = m_taskQueue[0];
                    downloader.SetDelegate(this);
                    downloader.Invalidate();
                    yield return downloader.StartDownload(decompress).UntilDone;
                    m_taskQueue.RemoveAt(0);
                    if (m_delegate != null)
                    {
                        int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;
                        int failedCount = m_failedTask == null ? 0 : m_failedTask.Count;
                        m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);
                    }
                }


                // when all downloading is complete
                m_idle = true;
                if (m_delegate != null)
                {
                    int failCount = m_failedTask == null ? 0 : m_failedTask.Count;
                    m_delegate.AllDownloadComplete(failCount);
                }
            }
            else                        // Parallel downloading
            {
                while (m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
                {
                    ParallelTasks pTask = new ParallelTasks(m_mono);
                    // Takes up to m_parallel_load entries from the front for each batch and waits
                    // for the whole batch before starting the next. Example: 5 downloads with a
                    // load of 2 run as batches of 2, 2 and 1, and the continue skips the unused
                    // slot in the last batch.
                    for (var i = 0; i < m_parallel_load; ++i)
                    {
                        if(m_taskQueue.Count == 0) {
                            continue;
                        }

                        Downloader downloader = m_taskQueue[0];
                        downloader.SetDelegate(this);
                        downloader.Invalidate();
                        pTask.addTask(downloader.StartDownload(decompress));
                        m_taskQueue.RemoveAt(0);
                    }
                    pTask.Start();
                    yield return pTask.UntilDone;
                }

                //when all downloading is complete
                if (m_delegate != null)
                {
                    int failCount = m_failedTask == null ? 0 : m_failedTask.Count;
                    m_delegate.AllDownloadComplete(failCount);
                }
            }
        }


        private void AddIntoFailedList(Downloader downloader)
        {
            if (m_failedTask == null)
            {
                m_failedTask = new List<Downloader>();
            }
            m_failedTask.Add(downloader);
        }

        private void AddIntoCompletedList(Downloader downloader)
        {
            if (m_completeTask == null)
            {
                m_completeTask = new List<Downloader>();
            }
            m_completeTask.Add(downloader);
        }


        #region IDownloader Methods

        /// <summary>
        /// Forwards to the delegate before recording, so inside SingleDownloadSuccess the completed
        /// count does not yet include this download.
        /// </summary>
        public void DownloadSuccess(Downloader downloader, WWW www, string path)
        {
            if (m_delegate != null)
            {
                m_delegate.SingleDownloadSuccess(downloader, www, path);
            }

            Debug.Log("Downloading Success for file = " + downloader.GetFileName() + " At Path = " + downloader.GetCompletePath());
            AddIntoCompletedList(downloader);
            if (m_delegate != null && m_parallel_load > 0) // parallel download reports progress here, sequential download reports it in the queue loop
            {
                int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;
                int failedCount = m_failedTask == null ? 0: m_failedTask.Count;
                m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);
            }
        }

        public void DownloadFailed(Downloader downloader, WWW www)
        {
            if (m_delegate != null)
            {
                m_delegate.SingleDownloadFailed(downloader, www);
            }

            Debug.Log("Downloading Failed for file = " + downloader.GetFileName() + " From url = " + downloader.GetUrl());
            // Failures never call DownloadProgress here. In sequential mode the queue loop reports
            // them; in parallel mode they show up only in the failed count of the next success
            // report or in AllDownloadComplete.
            AddIntoFailedList(downloader);
        }

        #endregion
    }
}
