/*
 * Runs one TCP connection with SocketAsyncEventArgs. Connect or Reconnect starts an async connect,
 * whose callback flushes queued outgoing bytes and starts a receive loop that feeds readBuffer to
 * jsonDecoder and reissues itself after each chunk. Outgoing packets are encoded into writeBuffer
 * before sending, so data queued while disconnected goes out after the next successful connect.
 * Most work runs under lock(this), and each state change is reported to netOerator. Socket errors
 * end in CloseNet, and AutoReconnect reconnects when the link is down, invalid or silent too long.
 */
using System.Net.Sockets;
using System.Net;
using System.Text;
using System;
using UnityEngine;

public class QsSocketNet : QsBaseNet
{
	private Socket socket;
	/// <summary>
	/// Time of the last successful connect or received chunk, from QsTimeUtil.LocalTimeStamp;
	/// needReconnect compares it with keepAliveTime.
	/// </summary>
	private int lastPackTime;

	private IPEndPoint hostEndPoint;

	private QsNetState netState = QsNetState.DisConnect;

	private float lastAutoReconnectTime = 0f;

	public QsSocketNet () {
		netState = QsNetState.DisConnect;
	}

    public override bool BindExtraData(object[] extras)
    {
        return true;
    }
	
	public override void Connect (string host, int port) {


		lock (this) {

			// The same address with a dead or silent link reuses the stored endpoint instead of
			// building a new socket setup.
			if (lastIP.Equals (host) && lastPort == port && needReconnect ()) {
				Reconnect ();
				return;
			}

			// IPAddress.Parse accepts only a numeric address, so a host name throws here.
			IPAddress ipAddress = IPAddress.Parse (host);

			hostEndPoint = new IPEndPoint(ipAddress, port); 
			socket = new Socket(hostEndPoint.AddressFamily, 
			                    SocketType.Stream, ProtocolType.Tcp);
			lastIP = host;
			lastPort = port;

			changeNetState (QsNetState.Connecting);
            readBuffer.ResetBuffer();
            writeBuffer.ResetBuffer();

			beginConnect ();
		}
	}
	
	// 重新连接
	private void Reconnect()
	{
		if (IsConnected()) {
			CloseNet();
		}
		// This is skipped while a connect is already pending, so repeated calls don't stack
		// attempts; CloseNet above sets DisConnect, so a just-closed socket passes the check.
		if (netState != QsNetState.Reconnecting
			&& netState != QsNetState.Connecting) {

			Debuger.Log("Try Reconnect");

			socket = new Socket(hostEndPoint.AddressFamily, 
			                    SocketType.Stream, ProtocolType.Tcp);
			// Only the read side is cleared; writeBuffer keeps unsent data for SendRemaining once
			// the connect succeeds.
			readBuffer.ResetBuffer();
			
			changeNetState (QsNetState.Reconnecting);

			beginConnect ();
		}

	}

	private void beginConnect() 
	{
		try 
		{
			SocketAsyncEventArgs connectEventArgs = new SocketAsyncEventArgs();
			connectEventArgs.RemoteEndPoint = hostEndPoint;
			connectEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(OnConnectCallBack);

			bool result = socket.ConnectAsync(connectEventArgs);
			if (!result) 
			{
				// A connect that completes synchronously is handled here by the same callback.
				OnConnectCallBack(socket, connectEventArgs);
			}
		} 
		catch (Exception ex) 
		{
			Debuger.Log(ex.Message);
			CloseNet();
		}
	}

	private void OnConnectCallBack (object sender, SocketAsyncEventArgs e) {
		lock (this) {
			try {
				SocketError sc = e.SocketError;
				if (sc == SocketError.Success) {
					
					changeNetState (QsNetState.Connected);
					lastPackTime = QsTimeUtil.LocalTimeStamp;
					Debuger.Log ("Connect Success SendRemaining");
					SendRemaining ();
					Debuger.Log ("Connect Success RecvBuffer");
					RecvBuffer ();
				}
				else {
					// Failure is rethrown so the single catch below closes the socket.
					throw new SocketException((int)sc);
				}
			}
			catch (Exception ex) 
			{
				CloseNet();
				Debuger.Log(ex.Message);
			}
		}
	}

	private SocketAsyncEventArgs currentSocketRecvArgs = null;
	private void RecvBuffer ()
	{
		SocketAsyncEventArgs readEventArgs = new SocketAsyncEventArgs();
		byte[] data = new byte[MAX_PACK_LEN];
		readEventArgs.SetBuffer(data, 0, data.Length);
		readEventArgs.Completed += OnReceiveCallBack;

		// OnReceiveCallBack accepts only the newest args, so completions from an earlier receive
		// or socket are dropped.
		currentSocketRecvArgs = readEventArgs;

		bool willRaiseEvent = socket.ReceiveAsync(readEventArgs);
		if (!willRaiseEvent)
		{
			OnReceiveCallBack(socket, readEventArgs);
		}
	}

	private void OnReceiveCallBack (object sender, SocketAsyncEventArgs e ) {

		if (e != currentSocketRecvArgs) {
			return;
		}

		lock (this) {

			try 
			{
				SocketError sc = e.SocketError;
				if (sc == SocketError.Success) {
					// A successful receive of zero bytes means the peer closed the connection.
					if(e.BytesTransferred <= 0) {
						Debuger.LogWarning("OnReceiveCallBack BytesTransferred <= 0");
						CloseNet();
						return;
					}

					byte[] bytes = e.Buffer;

					ErrorLogger logger = ErrorLogger.Instance;
					logger.LogSocket (ErrorLogger.LogNetType.Recv, e.Buffer, e.BytesTransferred);

					readBuffer.WriteBytes (bytes, e.BytesTransferred);
					jsonDecoder.Decoder (readBuffer);

					lastPackTime = QsTimeUtil.LocalTimeStamp;
					// The next receive is issued only after this chunk is decoded, so at most one
					// receive is pending per socket.
					RecvBuffer ();

				} else {

					CloseNet();

				}
			} 
			catch (Exception ex) 
			{
				CloseNet();
				Debuger.Log(ex.Message);
			}

		}
	}

	public override void SendPack (QsEvent pack) {
		lock (this) {

			try {
				
				// Encoding first keeps the packet in writeBuffer even when a reconnect is started
				// instead of a send.
				jsonEncoder.Encoder (pack, writeBuffer);
				if(needReconnect()) {
					Reconnect();
					return;
				}
				SendRemaining ();
			}
			catch(Exception ex) 
			{
				CloseNet();
				Debuger.Log(ex.Message);
			}		
		}	
	}

	private SocketAsyncEventArgs currentSocketSendArgs = null;
	private void SendRemaining() {

		int bufferLength = writeBuffer.GetBufferLength ();
		if (bufferLength <= 0) {
			return;
		}

		byte[] bytes = null;
		writeBuffer.AccessBytes (out bytes);


		SocketAsyncEventArgs writeEventArgs = new SocketAsyncEventArgs();
		// The send length is the readable count measured above, so everything queued goes out in
		// one send.
		writeEventArgs.SetBuffer (bytes, 0, bufferLength);
		writeEventArgs.Completed += OnSendCallBack;

		currentSocketSendArgs = writeEventArgs;

		bool willRaiseEvent = socket.SendAsync(writeEventArgs);
		if (!willRaiseEvent)
		{
			OnSendCallBack(socket, writeEventArgs);
		}
	}

	private void OnSendCallBack (object sender, SocketAsyncEventArgs e ) {

		if (e != currentSocketSendArgs) {
			return;
		}

		lock (this) {

			try {
				SocketError sc = e.SocketError;
				if (sc == SocketError.Success) {
					// A send shorter than the array is only reported through HttpLogger.
					if (e.BytesTransferred != e.Buffer.Length) {
						string msg = "Send InComplete:" + e.BytesTransferred.ToString() + "/" + e.Buffer.Length.ToString();
						HttpLogger.LogPacket logPack = HttpLogger.CreateLogPacket(10004, msg, false);
						HttpLogger.Ins.SendLogAsync(logPack);	
					}

					ErrorLogger logger = ErrorLogger.Instance;
					logger.LogSocket (ErrorLogger.LogNetType.Send, e.Buffer, e.BytesTransferred);
				} else {
					throw new SocketException((int)sc);
				}
			}
			catch (Exception ex) 
			{
				CloseNet();
				Debuger.Log(ex.Message);
			}
		}

	}

	private void changeNetState(QsNetState state) {

		if (netState == QsNetState.Reconnecting && state == QsNetState.Connected) {
			Debuger.Log ("Reconnect success");
		}

		this.netState = state;
		// Every change, including the DisConnect from CloseNet, goes to the operator; QsNetManager
		// queues it for its handlers until the next Running.
		this.netOerator.NetState(this.netState);
	}
	
	public override void CloseNet()
	{
		Debuger.Log ("CloseNet start");
		lock (this) {
			changeNetState (QsNetState.DisConnect);
			if (socket != null) {
				try {
					// Shutdown is attempted only on a connected socket, Close runs either way, and
					// errors from both are logged rather than rethrown.
					if(socket.Connected) { 
						socket.Shutdown(SocketShutdown.Both);
					}
					socket.Close();
				}
				catch(Exception ex) {
					Debuger.Log(ex.Message);
				}
			}
		}
		Debuger.Log ("CloseNet end");
	}

	public override bool IsConnected()
	{
		lock (this) {
			return socket != null && netState == QsNetState.Connected && socket.Connected;
		}
	}

	private bool needReconnect()
	{
		if (!IsConnected()) {
			return true;
		}
		
		// A handle value of -1 is treated as an invalid socket.
		if (socket.Handle.ToInt32() == -1) {
			return true;
		}
		
		// For example, lastPackTime 1000 and keepAliveTime 90 force a reconnect once the stamp
		// passes 1090.
		if (QsTimeUtil.LocalTimeStamp - lastPackTime > keepAliveTime) {
			return true;
		}
		return false;
	}
	
	public override void AutoReconnect() {
		lock (this) {
			try {
				// Checks are limited to one per second of real time, however often this is called.
				if (Time.realtimeSinceStartup - lastAutoReconnectTime > 1.0f) {

					lastAutoReconnectTime = Time.realtimeSinceStartup;

					if (needReconnect ()) {
						Reconnect ();
					}
				}
			}
			catch(Exception ex) {
				Debuger.LogError(ex.ToString());
				CloseNet();
			}
		}
	}
	
	public override string GetDetailState ()
	{
		// The result is e.g. "Connected True": the tracked state, followed by the socket's own
		// Connected flag when a socket exists.
		string state = netState.ToString ();
		if (socket != null) {
			state += " "+ socket.Connected;
		} 
		return state;
	}

}
