/*
 * Downloads a list of files over HTTP on up to MAX_COUNT pool threads, resuming partly written
 * temp files with range requests and checking each against its CRC before moving it into place.
 * Download and ReDownload set the shared static state and start the threads. The threads pop files
 * from a locked work list and record failures in an error list. A component on the /Global object
 * reports progress every half second on the main thread; once every thread has exited, it removes
 * itself and calls the finish callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Ionic.Zlib;
using System.Net.Security;

namespace Shell
{
	public class DownloadMB : MonoBehaviour
	{
		#region static api
		/// <summary>
		/// The list passed to Download; progress is summed over it, so its entries must be the same
		/// objects the threads update.
		/// </summary>
		static List<DownloadFile> s_lstOrgin;
		/// <summary>
		/// Files not yet taken by a thread; guarded by s_locker and consumed from its end.
		/// </summary>
		static List<DownloadFile> s_lstLeft;
		/// <summary>
		/// Files that failed; once it is non-empty, no thread takes new work.
		/// </summary>
		static List<DownloadFile> s_lstError;
		static Action s_cbkFinish;
		static Action<long,long> s_cbkSize;
		/// <summary>
		/// Upper bound on threads per run; fewer are started when fewer files are left.
		/// </summary>
		public static int MAX_COUNT = 3;
		/// <summary>
		/// Threads still running; each decrements it on exit, and Update ends the run when it
		/// reaches zero.
		/// </summary>
		static int s_leftThreadCount;
		/// <summary>
		/// Cleared by OnDisable to stop the read loops and the thread loop; Download and ReDownload
		/// set it back.
		/// </summary>
		static bool s_enabled = true;
		static int s_allocThreadIdx = 0;
		/// <summary>
		/// Total bytes last reported to s_cbkSize, used to compute the change.
		/// </summary>
		static long s_curDownSize = 0;
		static object s_locker = new object();
		public static List<DownloadFile> lstError
		{
			get
			{
				return s_lstError;
			}
		}

		/// <summary>
		/// Deletes every file under the temp cache, so partial files carry over from a failed run
		/// into ReDownload but not into a new Download.
		/// </summary>
		static void ClearTemp()
		{
			// for temp no move file, quit lead temp file error!
			if(Directory.Exists(FileMgr.GetCacheTempPath()))
			{
				string[] fileNames = Directory.GetFiles(FileMgr.GetCacheTempPath(), "*.*", SearchOption.AllDirectories);

				for (int i = 0,max = fileNames.Length;i < max;++i )
				{
					string name = fileNames[i];
					File.Delete(name);
				}
			}
		}

		/// <summary>
		/// Installs a process-wide certificate validator that accepts a server only when there are
		/// no SSL policy errors; call it before https downloads.
		/// </summary>
		public static void Init()
		{
			// https
			System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
		}

		private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) 
		{    
			return errors == SslPolicyErrors.None;
		} 


		/// <summary>
		/// Starts a fresh run: it needs a /Global object in the scene, copies lst into the work
		/// list and resets progress and errors. An empty list starts no threads, so the next Update
		/// calls cbkFinish at once.
		/// </summary>
		public static void Download(List<DownloadFile> lst,Action cbkFinish,Action<long,long> cbkSize = null)
		{
			ClearTemp();

			GameObject goGlobal = GameObject.Find("/Global");
			goGlobal.AddComponent<DownloadMB>();
			s_enabled = true;
			s_lstOrgin = lst;
			s_lstLeft = new List<DownloadFile>(s_lstOrgin);
			s_cbkFinish = cbkFinish;
			s_cbkSize = cbkSize;
			s_curDownSize = 0;
			s_lstError = new List<DownloadFile>();
			BeginThreads();
		}

		/// <summary>
		/// Puts every failed file back on the work list and restarts the threads, reusing the list
		/// and callbacks from Download; files whose temp data was kept resume from where they
		/// stopped.
		/// </summary>
		public static void ReDownload()
		{
			for(int i = 0,max = s_lstError.Count;i < max;++i)
			{
				var d = s_lstError[i];
				s_lstLeft.Add(d);
			}
			s_lstError.Clear();
			GameObject goGlobal = GameObject.Find("/Global");
			goGlobal.AddComponent<DownloadMB>();
			s_enabled = true;
			BeginThreads();
		}
		#endregion

		static void BeginThreads()
		{
			// Example: MAX_COUNT 3 with 2 files left starts 2 threads.
			int cnt = MAX_COUNT;
			if(cnt > s_lstLeft.Count)
			{
				cnt = s_lstLeft.Count;
			}
			// Set before any thread starts, so a thread that finishes quickly cannot make Update
			// see zero too early.
			s_leftThreadCount = cnt;
			s_allocThreadIdx = 0;
			for(int i = 0;i < cnt;++i)
			{
				ThreadMB.RunAsync(ThreadDownload);
			}
		}

		static void ThreadDownload()
		{
			// Interlocked.Add returns the new value, so threads are numbered 1, 2, 3 for logging.
			int idx = Interlocked.Add(ref s_allocThreadIdx,1);

			Debug.LogFormat("thread {0} begin",idx);
			byte[] buf = new byte[8192];
			do
			{
				DownloadFile d = null;
				lock(s_locker)
				{
					// An error from any thread stops this one before it takes another file; the
					// rest stay in s_lstLeft for ReDownload.
					if(s_lstError.Count > 0)
					{
						// 防止正好时间被清的很短
						Debug.LogFormat("thread {0} detect error",idx);
						break;
					}
					if(s_lstLeft.Count > 0)
					{
						// 线程中断后有可能剩余太多
						d = s_lstLeft[s_lstLeft.Count - 1];
						s_lstLeft.RemoveAt(s_lstLeft.Count - 1);
					}
				}
				if(d == null)
				{
					break;
				}
				System.IO.Stream read = null;
				System.IO.Stream write = null;
				WebResponse webResp = null;
				try
				{
					// 断点续传
					long curSize = 0;
					// An existing temp file is resumed: its length becomes the start offset and
					// writing continues at its end.
					if(File.Exists(d.destTempFile))
					{
						write = File.OpenWrite(d.destTempFile);
						curSize = write.Length;
						write.Seek(curSize, SeekOrigin.Begin);
					}
					else
					{
						write = new FileStream(d.destTempFile,FileMode.Create);
					}
					// Counting the bytes already on disk keeps the progress total right for
					// resumed files.
					d.curSize = curSize;


					// 流的方式
					HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(d.actualFullRemoteFile);
					// 15 second timeout; NoCacheNoStore sends every request to the server.
					httpReq.Timeout = 15000;
					httpReq.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
					if(curSize > 0)
					{
						// Requests only the bytes from curSize onward, so ContentLength below is
						// the remaining length, not the file size.
						httpReq.AddRange((int)curSize);
					}
					webResp = httpReq.GetResponse();
					read = webResp.GetResponseStream();
					long actualTotalSize = webResp.ContentLength;


					// The loop ends when all expected bytes have arrived, when the retries run out
					// or when s_enabled is cleared.
					long thisTimeSize = 0;
					int nReadSize;
					// Up to 50 empty reads, 20 ms apart, are tolerated before giving up on this
					// response; an empty read writes nothing.
					int retryCnt = 50;
					do
					{
						nReadSize = read.Read(buf,0,buf.Length);
						if(nReadSize <= 0)
						{
							--retryCnt;
							if(retryCnt <= 0)
							{
								break;
							}
							Debug.LogFormat("thread {0} sleep",idx);
							System.Threading.Thread.Sleep(20);
						}
						write.Write(buf,0,nReadSize);
						thisTimeSize += nReadSize;
						d.curSize += nReadSize;
					} while (s_enabled && (thisTimeSize < actualTotalSize) );
					write.Close();
					write = null;
					// When stopped through OnDisable before all bytes arrived, the partial temp file
					// is kept and the file is recorded as an error, so ReDownload resumes it.
					if(s_enabled || thisTimeSize == actualTotalSize)
					{
						// Example: resuming at 4000 bytes of a 10000-byte file gives ContentLength
						// 6000, and success needs exactly 6000 new bytes.
						if(thisTimeSize == actualTotalSize)
						{
							// 校验
							if(d.crc == string.Empty)
							{
								// tableConfig 没有CRC。。。。。。。
								d.MoveFile();
							}
							else
							{
								// An empty crc skips the check; otherwise the CRC32 of the whole
								// temp file must equal d.crc before the move.
								string crc =  CRC32.GetCRC32(d.destTempFile);
								if(crc == d.crc)
								{
									d.MoveFile();
								}
								else
								{
									// A mismatched file is deleted and its progress zeroed, so a
									// retry starts from scratch; the thrown message becomes
									// d.error.
									File.Delete(d.destTempFile);
									d.curSize = 0;
									throw new System.Exception(string.Format("crc error!crcDown={0},crcNeed={1}",crc,d.crc));
								}
							}
						}
						else
						{
							// 301 之类跳转错误
							if(thisTimeSize < actualTotalSize)
							{
								// Too few bytes: the temp file is kept for resuming, and the
								// message shows totals that include the resumed part.
								throw new System.Exception(string.Format("read error!{0}/{1}",thisTimeSize + curSize,actualTotalSize + curSize));
							}
							else
							{
								// 如果该文件字节过剩，直接删掉,下次重下。要不然如果服务器换了内容，文件大小一样，永远下载了
								if(File.Exists(d.destTempFile))
								{
									File.Delete(d.destTempFile);
								}
								d.curSize = 0;
								throw new System.Exception(string.Format("down error!{0}/{1}",thisTimeSize + curSize,actualTotalSize + curSize));
							}
						}
					}
					else
					{
						throw new System.Exception(string.Format("stopped!{0}/{1}",thisTimeSize + curSize,actualTotalSize + curSize));
					}
					
				}
				catch(System.Exception e)
				{
					// Every failure lands here. The file joins the error list under the lock,
					// which also stops the other threads taking new files.
					d.error = e.Message;
					Debug.LogWarningFormat("thread {0} down {1} , crc = {2}, error happend!error={3}",idx,d.shortFile,d.crc,d.error);
					lock(s_locker)
					{
						s_lstError.Add(d);
					}
				}
				finally
				{
					// The response and both streams are closed on every path; write is already
					// null after a normal close.
					if(webResp != null)
						webResp.Close();
					if(read != null)
						read.Close();
					if(write != null)
						write.Close();
				}
			} while (s_enabled);
			// Tells Update that this thread is done.
			System.Threading.Interlocked.Decrement(ref s_leftThreadCount);
			Debug.LogFormat("thread {0} end",idx);
		}


		#region MB
		/// <summary>
		/// Time of the last progress report, in real time so the interval ignores timeScale.
		/// </summary>
		float _lastTime = 0;
		void Update()
		{
			if(s_cbkSize !=  null && (Time.realtimeSinceStartup >= _lastTime + 0.5f))
			{
				_lastTime = Time.realtimeSinceStartup;


				long curDownSize = 0;
				// Sums curSize over all original files and reports the total and the change; the
				// change can be negative when a failed file is reset to 0. Example: 1000 then 1500
				// bytes reports (1500, 500).
				for(int i = 0;i < s_lstOrgin.Count;++i)
				{
					curDownSize += s_lstOrgin[i].curSize;
				}

				if(curDownSize != s_curDownSize )
				{
					long add = curDownSize - s_curDownSize;
					s_curDownSize = curDownSize;
					if(s_cbkSize != null)
					{
						s_cbkSize(s_curDownSize,add);
					}
				}
			}
			
			// All threads have exited. The component disables itself, which runs OnDisable and
			// clears s_enabled now rather than at the deferred destroy, removes itself, then calls
			// the finish callback, which may start a new run; callers check lstError for failures.
			if(s_leftThreadCount <= 0)
			{
				Debug.Log("DownloadMB 111");
				enabled = false;
				Destroy(this);
				Debug.Log("DownloadMB 222");
				if(s_cbkFinish != null)
				{
					Debug.Log("DownloadMB 333");
					s_cbkFinish();
				}
			}
		}

		/// <summary>
		/// Also runs when the component is destroyed or /Global is disabled; running threads then
		/// stop reading and exit.
		/// </summary>
		void OnDisable()
		{
			s_enabled = false;
		}
		#endregion
	}
}
