/*
 * Talks to the game's API server over HTTP. Each request posts its send parameters as JSON to
 * APP_HOST + url, with the saved account token as its cookie, and fills the reply model from the
 * JSON answer. The HTTP work runs on a task; a coroutine on this manager waits for it frame by
 * frame, so callbacks always run on the game's frame loop. A failed request still reaches the
 * callback, with the model's error set to the matching App.Network.Error code.
 * The server is named by the GAME_SERVER_URL environment variable (default http://127.0.0.1:8780/).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class NetworkManager : Singleton<NetworkManager>
{
	public const string DEFAULT_APP_HOST = "http://127.0.0.1:8780/";

	/// <summary>
	/// Base address of the API server and of its web pages, always ending with '/'.
	/// </summary>
	public static readonly string APP_HOST = GetAppHost();

	/// <summary>
	/// This build carries its assets itself and downloads no asset bundles.
	/// </summary>
	public const bool UseAssetBundle = false;

	private const string OLD_CACHE_DIRECTORY = "Cache";
	private const int TIMEOUT_SECONDS = 30;

	private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS) };

	/// <summary>
	/// Cleared by callers that play without the server (dream and tutorial quests).
	/// </summary>
	public bool m_IsOnlineMode = true;

	/// <summary>
	/// The cookie sent with the latest request.
	/// </summary>
	public string m_Token = string.Empty;

	/// <summary>
	/// The session cookie the server handed back last; callers save it as the account token once
	/// a register or log-in succeeds.
	/// </summary>
	public string m_TokenTemp = string.Empty;

	private int m_ConnectingCount;

	private bool m_IsBulkDownloading;
	private bool m_IsBulkDownloadCanceled;
	private float m_BulkDownloadProgress = -1.0f;

	public int BulkDownloadTotalFileCount { get; private set; }
	public int BulkDownloadCompleteCount { get; private set; }

	private static string GetAppHost()
	{
		string host = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(host))
		{
			host = DEFAULT_APP_HOST;
		}
		return host.EndsWith("/") ? host : host + "/";
	}

	public static bool HasOldCacheDirectory
	{
		get { return Directory.Exists(Path.Combine(Application.persistentDataPath, OLD_CACHE_DIRECTORY)); }
	}

	public static string GetRequestURL(string path)
	{
		return APP_HOST + "assets/" + path;
	}

	/// <summary>
	/// Without asset bundles no asset carries a bundle version, so every path is at version 0.
	/// </summary>
	public static int GetAssetVersion(string path)
	{
		return 0;
	}

	/// <summary>
	/// No asset bundle is ever downloaded into a cache here.
	/// </summary>
	public static bool IsVersionCached(string url, int version)
	{
		return false;
	}

	public bool IsConnecting()
	{
		return m_ConnectingCount > 0;
	}

	/// <summary>
	/// False while a bulk download runs, which shows its own progress instead of the connecting
	/// indicator.
	/// </summary>
	public bool IsNotPreload()
	{
		return !m_IsBulkDownloading;
	}

	/// <summary>
	/// Ends the server session: the next request starts again from the saved account token.
	/// </summary>
	public void LeaveSession()
	{
		m_Token = string.Empty;
		m_TokenTemp = string.Empty;
	}

	public void Request<TSend, TModel>(string url, TSend param, Action<TModel> callback, string requestKey = "") where TModel : BaseModel, new()
	{
		StartCoroutine(RequestCoroutine(url, param, callback, requestKey));
	}

	public void Request<TModel>(string url, Action<TModel> callback, string requestKey = "") where TModel : BaseModel, new()
	{
		StartCoroutine(Send(url, null, callback));
	}

	public IEnumerator RequestCoroutine<TSend, TModel>(string url, TSend param, Action<TModel> callback, string requestKey = "") where TModel : BaseModel, new()
	{
		return Send(url, JSONSerializer.Serialize(param, typeof(TSend)), callback);
	}

	public IEnumerator RequestCoroutine<TModel>(string url, Action<TModel> callback, string requestKey = "") where TModel : BaseModel, new()
	{
		return Send(url, null, callback);
	}

	private IEnumerator Send<TModel>(string url, string body, Action<TModel> callback) where TModel : BaseModel, new()
	{
		m_ConnectingCount++;
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, APP_HOST + url);
		request.Content = new StringContent(body ?? "{}", Encoding.UTF8, "application/json");
		m_Token = Singleton<GlobalDataManager>.I.m_Account.token ?? string.Empty;
		if (!string.IsNullOrEmpty(m_Token))
		{
			request.Headers.TryAddWithoutValidation("Cookie", m_Token);
		}

		Task<HttpResponseMessage> sending = s_Client.SendAsync(request);
		while (!sending.IsCompleted)
		{
			yield return null;
		}

		TModel model = null;
		App.Network.Error error = App.Network.Error.None;
		if (sending.IsCanceled || (sending.IsFaulted && sending.Exception.InnerException is TaskCanceledException))
		{
			error = App.Network.Error.TimeOut;
		}
		else if (sending.IsFaulted)
		{
			error = App.Network.Error.Unknown;
		}
		else if (!sending.Result.IsSuccessStatusCode)
		{
			error = App.Network.Error.DetectHttpError;
		}
		else
		{
			IEnumerable<string> cookies;
			if (sending.Result.Headers.TryGetValues("Set-Cookie", out cookies))
			{
				foreach (string cookie in cookies)
				{
					m_TokenTemp = cookie.Split(';')[0];
				}
			}

			Task<string> reading = sending.Result.Content.ReadAsStringAsync();
			while (!reading.IsCompleted)
			{
				yield return null;
			}
			if (reading.IsFaulted || reading.IsCanceled)
			{
				error = App.Network.Error.Unknown;
			}
			else if (string.IsNullOrEmpty(reading.Result))
			{
				error = App.Network.Error.EmptyRecord;
			}
			else
			{
				try
				{
					model = JSONSerializer.Deserialize<TModel>(reading.Result);
				}
				catch (Newtonsoft.Json.JsonException)
				{
					error = App.Network.Error.DecodeFailed;
				}
			}
		}
		if (model == null)
		{
			model = new TModel();
			model.error = (int)(error == App.Network.Error.None ? App.Network.Error.DecodeFailed : error);
		}
		m_ConnectingCount--;

		if (callback != null)
		{
			callback(model);
		}
	}

	public void BulkDownloadPrepare(int totalFileCount)
	{
		m_IsBulkDownloading = true;
		m_IsBulkDownloadCanceled = false;
		BulkDownloadTotalFileCount = totalFileCount;
		BulkDownloadCompleteCount = 0;
	}

	public void CancelBulkDownload()
	{
		m_IsBulkDownloadCanceled = true;
	}

	public void BulkDownloadEnd()
	{
		m_IsBulkDownloading = false;
		m_BulkDownloadProgress = -1.0f;
	}

	/// <summary>
	/// Fetches the listed files from the server's assets, all of them at once; each counts as
	/// complete when its answer is in. A cancelable download stops at CancelBulkDownload;
	/// onComplete gets the paths that were brought in.
	/// </summary>
	public void RequestAssetsBulkDownload(List<string> paths, Action<List<string>> onComplete, bool cancelabel, bool ignoreUtilizationStatus)
	{
		StartCoroutine(BulkDownload(paths, onComplete, cancelabel));
	}

	private IEnumerator BulkDownload(List<string> paths, Action<List<string>> onComplete, bool cancelabel)
	{
		List<string> downloaded = new List<string>();
		List<Task<HttpResponseMessage>> gets = paths.ConvertAll(path => s_Client.GetAsync(GetRequestURL(path)));
		for (int i = 0; i < paths.Count; i++)
		{
			if (cancelabel && m_IsBulkDownloadCanceled)
			{
				break;
			}
			m_BulkDownloadProgress = 0.0f;
			while (!gets[i].IsCompleted)
			{
				yield return null;
			}
			m_BulkDownloadProgress = 1.0f;
			if (gets[i].Status == TaskStatus.RanToCompletion && gets[i].Result.IsSuccessStatusCode)
			{
				downloaded.Add(paths[i]);
			}
			BulkDownloadCompleteCount++;
		}
		m_BulkDownloadProgress = -1.0f;
		if (onComplete != null)
		{
			onComplete(downloaded);
		}
	}

	/// <summary>
	/// Progress of the asset being downloaded, 0 to 1; negative when none is.
	/// </summary>
	public float GetDownloadProgress()
	{
		return m_BulkDownloadProgress;
	}

	public float GetBulkDownloadProgress()
	{
		return m_BulkDownloadProgress;
	}

	public float GetTotalBulkDownloadProgress()
	{
		if (BulkDownloadTotalFileCount <= 0)
		{
			return 0.0f;
		}
		return Mathf.Clamp01((float)BulkDownloadCompleteCount / BulkDownloadTotalFileCount);
	}
}
