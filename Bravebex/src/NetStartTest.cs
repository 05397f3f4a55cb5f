/*
 * Opens the game's network connection. It sets the global crypto key to the lowercase hex MD5 of a
 * text asset and shuts the net manager down. It then restarts the manager with a socket config
 * whose server type depends on whether GameMeta.ServerName contains "C++", copies the compression
 * settings from inspector fields, and connects to the given host and port.
 */
using UnityEngine;
using IxvaZo;



public class NetStartTest : MonoBehaviour {

    public DynamicTextAsset keyText;

	public bool isCompress = true;
	public int compressPackSize = 1024;

    void Update()
    {
    }
    public void ConnectNetwork(string host,int port)
    {
		RuntimeGlobalVariables.CryptoKey = MD5(keyText.text);
        INetOperator net = NetManager.Instance();
        QsNetConfig config = new QsNetConfig(ENetModel.eSockeNet, 60,new object[] {this});
        // The manager is shut down before Startup so each connect begins from a fresh startup with
        // this config.
        net.Shutdown();
		if (GameMeta.ServerName.Contains ("C++")) 
		{
			config.serverType = EnmServerType.ST_CServer;
			Debuger.Log ("Connecting " + host + ":" + port + " as C++ Server");
		} 
		else 
		{
			config.serverType = EnmServerType.ST_JavaServer;
			Debuger.Log ("Connecting " + host + ":" + port + " as Java Server");
		}

		config.isCompress = isCompress;
		config.limitSize = compressPackSize;

        net.Startup(config);
        net.ConnectHost(host, port);

    }

    /// <summary>  
    /// 生成MD5摘要  
    /// </summary>  
    /// <param name="input">数据源</param>  
    /// <returns>摘要</returns>
    string MD5(string input)
    {
        if (string.IsNullOrEmpty(input))
            return string.Empty;

        System.Security.Cryptography.MD5 hashMD5 = System.Security.Cryptography.MD5.Create();
        // ASCII encoding turns any non-ASCII character into '?' before hashing.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = hashMD5.ComputeHash(inputBytes);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so the 16-byte digest gives a
            // 32-character string.
            sb.Append(hash[i].ToString("x2"));
        }

        return sb.ToString();
    }
}
