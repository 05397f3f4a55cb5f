/*
 * Login responses: two enums list the login and bind outcomes, and the response classes carry byte
 * return codes plus account, time and diamond details.
 */
using UnityEngine;

public class RspLoginPack
{
    public enum ELoginState
    {
        eValidFail,     //失败，无此帐号
        eLoginOk,       //常规匹配登陆
        eBindAccount,   //游客帐号，未绑定
        eTimeout,       //token 过期
        eParamError,    //参数错误
    }
    public enum EBindState
    {
        eBindFail,      //失败
        eBindOK,        //绑定成功
        eNewRole,       //该帐号首绑，该帐号没有角色
    }

    public class RspUserLogin : RspPack
    {
        /// <summary>
        /// Starts as eValidFail, the first member and so 0, stored as a byte; a response whose code
        /// is never set therefore reads as a failed login.
        /// </summary>
        public byte retCode = (byte)ELoginState.eValidFail;
        public int validTime;
        public int serverTime;
        public bool isNewUser;
        public string roleName;
        public string svr_name;
    }

    public class RspRegister : RspPack
    {
        public byte retCode;
    }

    public class RspBindTourist : RspPack
    {
        public int newRoleID;
        /// <summary>
        /// A raw byte with no enum type attached here.
        /// </summary>
        public byte retCode;
        public byte platform;
    }

    public class RspRefreshWXAccessToken :RspPack
    {
    }

    public class RspQueryDiamond : RspPack
    {
        public int diamond;
        public int vipLevel;
        public int totalPay;
    }
}
