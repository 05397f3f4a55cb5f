/*
 * Sends packs to an HTTP server one at a time and decodes each response. SendPack queues packs
 * under eventLock, and SendRemaining encodes the oldest one into writeBuffer and posts it through
 * a coroutine on the bound MonoBehaviour. onSendCallback decodes the reply into readBuffer, clears
 * isSending and then calls SendRemaining again, which keeps the queue moving. BindExtraData and
 * Connect must run before SendPack, because a null mono drops the pack and an empty url posts
 * nowhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

public class QsHttpNet : QsBaseNet
{
	private string url = string.Empty;

	private bool isSending = false;
	private int lastSendTime = 0;

	private System.Collections.ArrayList waitHttpList = new System.Collections.ArrayList();
	private object eventLock = new object();
	
	private MonoBehaviour mono;

	/// <summary>
	/// Expects extras[0] to derive directly from MonoBehaviour; a grandchild class is rejected
	/// because only BaseType is checked.
	/// </summary>
	public override bool BindExtraData(object[] extras) {
		if(extras.Length <= 0) {
			return false;
		}
		if(extras[0].GetType().BaseType != typeof(MonoBehaviour)) {
			return false;
		}
		mono = (MonoBehaviour)extras[0];
		return true;
	}

	public override void Connect(string host, int port) 
	{
		lastIP = host;
		lastPort = port;
		// Only stores the URL; no request is made until a pack is sent.
		url = "http://" + lastIP + ":" + port;
	}

	public override void SendPack(QsEvent pack) {
		if (null == mono) {
			Debuger.LogError("www 请求没有设置mono脚本对象, 请于调用前绑定");
			return;
		}

		lock (eventLock) {
			waitHttpList.Add (pack);
		}
		SendRemaining ();
	}

	private void SendRemaining() {

		// While isSending is true, a new send is blocked only if the last one started under 5
		// LocalTimeStamp units ago. After that the next pack goes out anyway, so a reply that
		// never arrives stalls the queue only for that long.
		int currTime = QsTimeUtil.LocalTimeStamp;

		// 避免上一次未完成
		if(currTime - lastSendTime < 5 && isSending) {
			return;
		}

		// The timestamp is updated even when the queue turns out to be empty.
		lastSendTime = currTime;

		lock (eventLock) {

			// 检测是否有待发送数据
			if (waitHttpList.Count <= 0) {
				return;
			}

			QsEvent sendPack = (QsEvent)waitHttpList [0];
			// Packs are sent one at a time in queue order; the next is sent from the response
			// callback.
			waitHttpList.Remove (sendPack);

			jsonEncoder.Encoder (sendPack, writeBuffer);
			int bytesCount = writeBuffer.GetBufferLength ();
			// At this point the pack has already left the queue, so an encoding that yields no
			// bytes drops it.
			if (bytesCount <= 0) {
				return;
			}

			byte[] bytes = null;
			writeBuffer.AccessBytes (out bytes);

			SendHttp (mono, url, bytes, new WWWDelegate (onSendCallback));
			// The coroutine calls onSendCallback only after the WWW finishes, so setting the flag
			// after SendHttp still covers the request.
			isSending = true;
		}
	}

	public void onSendCallback(WWW www) {
		// If the request is not done, isSending stays true until the 5-unit window in
		// SendRemaining passes.
		if(!www.isDone)
		{
			return;
		}

		// 读取数据
		if (www.bytes.Length <= 0) {
			isSending = false;
			SendRemaining ();
			return;
		}
		readBuffer.WriteBytes(www.bytes, www.bytes.Length);
		jsonDecoder.Decoder(readBuffer);

		isSending = false;

		SendRemaining ();
	}

	public override bool IsConnected() 
	{
		// Because this always returns false, QsNetManager.OnHeartBeat never sends heartbeats over
		// HTTP.
		return false;
	}

	public override void CloseNet() 
	{

	}

	public override void AutoReconnect() 
	{

	}

	public override string GetDetailState() 
	{
		return string.Empty;
	}

	private static IEnumerator HttpPost(string url, Hashtable data, WWWDelegate callback) {
		WWWForm form = new WWWForm ();
		// Every key and value in data must be a string or the cast throws.
		IDictionaryEnumerator it = data.GetEnumerator ();
		while (it.MoveNext ()) {
			string key = (string)it.Key;
			string value = (string)it.Value;
			form.AddField (key, value);
		}

		WWW www = new WWW (url, form);
		yield return www;

		if (callback != null) {
			callback(www);
		}
	}

	private static IEnumerator HttpPost(string url, byte[] postData, WWWDelegate callback) {
		WWW www = new WWW (url, postData);
		yield return www;
		
		if (callback != null) {

			callback(www);
		}

	}

	private static IEnumerator HttpGet(string url, WWWDelegate callback) {
		WWW www = new WWW (url);
		yield return www;
		
		if (callback != null) {
			callback(www);
		}
	}

	/// <summary>
	/// Each overload starts its coroutine on the given MonoBehaviour, so the callback runs inside
	/// Unity's coroutine update.
	/// </summary>
	public static void SendHttp(MonoBehaviour mono, string url, WWWDelegate callback) {
		mono.StartCoroutine(HttpGet(url, callback));
	}

	public static void SendHttp(MonoBehaviour mono, string url, Hashtable data, WWWDelegate callback) {
		mono.StartCoroutine(HttpPost(url, data, callback));
	}

	public static void SendHttp(MonoBehaviour mono, string url, byte[] postData, WWWDelegate callback) {
		mono.StartCoroutine(HttpPost(url, postData, callback));
	}

	public delegate void WWWDelegate(WWW www);
}
