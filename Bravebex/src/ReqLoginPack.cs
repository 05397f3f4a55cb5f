/// <summary>
/// 请求-登录部分 
/// </summary>
public class ReqLoginPack
{
	/// <summary>
	/// PayParams is a value type embedded in ReqUserLogin. Its four strings start null, and string
	/// concatenation in ToString prints null ones as empty text.
	/// </summary>
	public struct PayParams
	{
		public string accessToken;
		public string payToken;
		public string pf;
		public string pfKey;

		public override string ToString()
		{
			return "accessToken=" + accessToken + ",payToken=" + payToken + ",pf=" + pf + ",pfKey=" + pfKey;
		}
	}

	/// <summary>
	/// 请求登录
	/// </summary>
	public class ReqUserLogin : ReqPack
	{
        public string auth = string.Empty;
        public string phoneMode = string.Empty;
        public string cpu = string.Empty;
        public string gpu = string.Empty;
        public string memSize = string.Empty;
        public string resolution = string.Empty;
        public string osVersion = string.Empty;
        /// <summary>
        /// Defaults to -1, which is neither of the two listed values.
        /// </summary>
        public int isBind = -1;//0 创建 1绑定
        public byte model;

		/// <summary>
		/// payParam is a struct field, so it is never null and ToString can call
		/// payParam.ToString() without a check.
		/// </summary>
		public PayParams payParam;

		public ReqUserLogin() 
        {   
			SetPacketID((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_USER_LOGIN);
        }

        public override string ToString()
        {
            // Produces one comma-separated key=value line, with the pay parameters nested inside
            // braces after isBind.
            string value = "model=" + model + ",auth=" + auth + ",phoneMode=" + phoneMode +
                ",cpu=" + cpu + ",gpu=" + gpu + ",memSize=" + memSize + ",resulution=" + resolution +
                ",osVersion=" + osVersion + ",isBind=" + isBind + ",payParam {" + payParam.ToString() + "}";

            return value;
        }
    }

    /// <summary>
    /// 注册
    /// </summary>
    public class ReqRegister : ReqPack
    {
        public string name = string.Empty;

        public ReqRegister()
        {
            SetPacketID((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_REGISTER);
        }
    }

    /// <summary>
    /// 绑定游客
    /// </summary>
    public class ReqBindTourist : ReqPack
    {
        public byte isBind = 0; // 0 为请求 1为同意绑定

        public ReqBindTourist()
        {
            // deviceID is not declared in this class; it comes from ReqPack and is reset to empty
            // here.
            deviceID = string.Empty;
            // Repeats the field initializer, so every new request starts with isBind at 0.
            isBind = 0;
            SetPacketID((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_BIND_TOURIST);
        }
    }

	public class ReqRefreshWXAccesToken : ReqPack
	{
		public string accessToken;

		public ReqRefreshWXAccesToken()
		{
            SetPacketID((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_REFRESH_TOKEN);
		}
	}

    /// <summary>
    /// Declared in the login group but tagged with MALL_MODULE, matching its registration under the
    /// mall module in PackObjectMap, so the module here must stay MALL_MODULE.
    /// </summary>
    public class ReqQueryDiamond : ReqPack
    {
        public ReqQueryDiamond()
        {
            SetPacketID((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_QUERY_DIAMOND);
        }
    }
}
