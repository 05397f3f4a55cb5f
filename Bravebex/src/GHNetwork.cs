/*
 * Runs HTTP GET and POST requests through a hidden singleton component that is created on first
 * use and survives scene loads. Each request gets an HttpInterface that owns an Http object and
 * records the state it reports. Update polls these entries, hands finished data or a null failure
 * result to the caller's callback, then drops the entry. Requests can also be stopped by URL or
 * all at once, and stopped requests get no callback.
 */
using System;
using UnityEngine;

public class GHNetwork : MonoBehaviour
{
	/// <summary>
	/// Acts as the Http state listener; it only records state, and Update later decides when the
	/// callback runs.
	/// </summary>
	public class HttpInterface : Http.HttpStateCB
	{
		public bool m_removed;
		private Http m_http = new Http();
        public int requestID;
		private HttpDoneCallback m_httpCallback;
		private byte[] m_httpData;
		public string url;
		public Http.HttpState m_httpState;
		public HttpDoneCallback HttpCallBack
		{
			set
			{
				this.m_httpCallback = value;
			}
		}
		public void httpStateNotify(Http.HttpState state)
		{
			if (state == Http.HttpState.E_HTTP_STATE_DOWNLOAD_FINISHED)
			{
				// The data is captured here, so finish can pass it on later.
				this.m_httpData = this.m_http.getHttpData();
			}
			this.m_httpState = state;
		}
		public void finish()
		{
			this.m_httpCallback(this.m_httpData, this.m_httpState);
		}
		public void failed()
		{
			this.m_httpCallback(null, this.m_httpState);
		}
		public void request(string url, string postData)
		{
			this.url = url;
			// A null or empty postData sends a GET; any other value sends a POST with that body.
			if (!string.IsNullOrEmpty(postData))
			{
				this.m_http.httpPostRequest(url, this, postData);
			}
			else
			{
				this.m_http.httpRequest(url, this);
			}
		}
		public void stop()
		{
			if (this.m_http != null)
			{
				this.m_http.Stop();
			}
		}
	}
	private static GHNetwork mSelf;
	private bool m_IsAwake;
	private BetterList<GHNetwork.HttpInterface> m_https = new BetterList<GHNetwork.HttpInterface>();
	private int m_httpRequestNum;
	public static GHNetwork Self
	{
		get
		{
			if (GHNetwork.mSelf == null)
			{
				GameObject gameObject = new GameObject("_GHNetwork");
				gameObject.hideFlags = HideFlags.HideInHierarchy;
				// Awake is called directly so mSelf is set before the return; the m_IsAwake guard
				// stops it running twice.
				gameObject.AddComponent<GHNetwork>().Awake();
			}
			return GHNetwork.mSelf;
		}
	}
	private void httpRequest(string url, HttpDoneCallback callback, string postData)
	{
		// IDs start at 1 and increase with each request.
		this.m_httpRequestNum++;
		GHNetwork.HttpInterface httpInterface = new GHNetwork.HttpInterface();
		httpInterface.HttpCallBack = callback;
		httpInterface.requestID = this.m_httpRequestNum;
		this.m_https.Add(httpInterface);
		httpInterface.request(url, postData);
	}
	private void httpRequest(string url, HttpDoneCallback callback)
	{
		this.httpRequest(url, callback, null);
	}
	private void _httpStop(string url)
	{
		int i = 0;
		while (i < this.m_https.size)
		{
			// i advances only when nothing is removed, because RemoveAt moves the next entry into
			// slot i.
			if (this.m_https[i].url.Equals(url))
			{
				this.m_https[i].stop();
				this.m_https.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}
	private void _httpStopAll()
	{
		int i = 0;
		while (i < this.m_https.size)
		{
			this.m_https[i].stop();
			i++;
		}
		this.m_https.Clear();
	}
	private void Awake()
	{
		if (this.m_IsAwake)
		{
			return;
		}
		this.m_IsAwake = true;
		vp_Timer.SetupTheMainObject();
		// A second instance destroys its own GameObject, so only the first one stays.
		if (GHNetwork.mSelf != null)
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
		}
		else
		{
			GHNetwork.mSelf = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
	}
	private void Update()
	{
		if (this.m_https.size > 0)
		{
			int i = 0;
			while (i < this.m_https.size)
			{
				// Each finished or failed entry gets its callback once and is removed; pending
				// entries wait for a later frame.
				if (this.m_https[i].m_httpState == Http.HttpState.E_HTTP_STATE_DOWNLOAD_FINISHED)
				{
					this.m_https[i].finish();
					this.m_https.RemoveAt(i);
				}
				else if (this.m_https[i].m_httpState == Http.HttpState.E_HTTP_STATE_FAILED)
				{
					this.m_https[i].failed();
					this.m_https.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}
	}
	private void OnApplicationQuit()
	{
		this.ClearConnect();
	}
	public void StopConnect()
	{
		this.ClearConnect();
	}
	private void ClearConnect()
	{
	}
	public static void HttpRequest(string url, string postData, HttpDoneCallback callback)
	{
		if (GHNetwork.Self != null)
		{
			GHNetwork.Self.httpRequest(url, callback, postData);
		}
	}
	public static void httpStop(string url)
	{
		if (GHNetwork.Self != null)
		{
			GHNetwork.Self._httpStop(url);
		}
	}
	public static void httpStopAll()
	{
		if (GHNetwork.Self != null)
		{
			GHNetwork.Self._httpStopAll();
		}
	}
}
