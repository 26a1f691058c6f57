/*
 * Downloads one URL into a file through a coroutine and reports the outcome through IDownloader
 * callbacks. StartDownload wraps Download in a Task that starts at once on the TaskManager
 * service, and keeps that task so Invalidate can kill it. A killed task is not resumed, so neither
 * callback fires. IMultiDownloader declares the callbacks for a batch of downloads.
 */
using System;
using System.Collections;
using System.IO;
using Ionic.Zlib;
using UnityEngine;

namespace ObriTro
{
	public interface IDownloader
	{
		void DownloadSuccess(Downloader downloader, WWW www, string path);
		void DownloadFailed(Downloader downloader, WWW www);
	}

	public interface IMultiDownloader
	{
		void SingleDownloadSuccess(Downloader downloader, WWW www, string path);
		void SingleDownloadFailed(Downloader downloader, WWW www);
		void DownloadProgress(int completeCount, int failedCount, int totalCount);
		void AllDownloadComplete(int failedCount);
	}

	/// <summary>
	/// Fetches one URL with WWW and writes the reply into path + fileName (zlib-decompressed when
	/// asked), then reports success or failure to its delegate.
	/// </summary>
	public class Downloader
	{
		private string m_url;
		private string m_path;
		private string m_fileName;
		private IDownloader m_delegate;
		private Task m_task;

		public Downloader(string url, string path, string fileName)
		{
			m_url = url;
			m_path = path;
			m_fileName = fileName;
		}

		public void SetDelegate(IDownloader d)
		{
			m_delegate = d;
		}

		public string GetUrl()
		{
			return m_url;
		}

		public string GetFileName()
		{
			return m_fileName;
		}

		public string GetCompletePath()
		{
			return Path.Combine(m_path, m_fileName);
		}

		/// <summary>
		/// Stops a download still in progress; it reports nothing.
		/// </summary>
		public void Invalidate()
		{
			if (m_task != null)
			{
				m_task.Kill();
			}
			m_task = null;
		}

		public Task StartDownload(bool decompress = false)
		{
			// Invalidate stops only the task stored here, so each call replaces the task it can
			// stop.
			m_task = Task.Create(Download(decompress));
			return m_task;
		}

		private IEnumerator Download(bool decompress)
		{
			using (WWW www = new WWW(m_url))
			{
				yield return www;
				// Success can still become false below when saving fails, so DownloadFailed may
				// get a WWW whose error is empty.
				bool success = string.IsNullOrEmpty(www.error);
				if (success)
				{
					try
					{
						Directory.CreateDirectory(m_path);
						// Decompressing inside the try means a bad zlib payload is reported the
						// same way as a failed write.
						File.WriteAllBytes(GetCompletePath(), decompress ? ZlibStream.UncompressBuffer(www.bytes) : www.bytes);
					}
					catch (Exception e)
					{
						Debug.Log("Saving " + m_url + " failed: " + e.Message);
						success = false;
					}
				}
				if (m_delegate != null)
				{
					if (success)
					{
						// The callbacks run inside the using block, so the WWW is disposed as soon
						// as they return.
						m_delegate.DownloadSuccess(this, www, GetCompletePath());
					}
					else
					{
						m_delegate.DownloadFailed(this, www);
					}
				}
			}
		}
	}
}
