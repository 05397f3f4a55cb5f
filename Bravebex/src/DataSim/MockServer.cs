using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 414

namespace DataSim
{
	/*
	 * time unit: second
	 */
	public class MockServer
	{
		////////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Constants
		private const int SecPerMin = 60;
		private const int SecPerHour = 3600;
		private const int SecPerDay = 24 * 3600;
		private const int DayPerMonth = 30;

#if UNITY_EDITOR
		private const int KeyGenInterval = 600;		// 1 key every 10min
#else
		private const int KeyGenInterval = 600;		// 1 key every 10min
#endif

		private const int KeyAutoGenMaxNum = 20;	// #key >= 20 no addition
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Defination
		// singleton
		private static readonly MockServer instance = new MockServer();
		public static MockServer Ins					{ get { return instance; } }

		// server setup
		public enum SvMode 		{ Zero, Rich, Custom, Persistent }
		public SvMode SimMode;
		private bool Inited = false;

		// server clock
		private int _Seconds = 0;

		private int _MailUniqueId = 0;
		private int _SignInOutDated = 0;		// count of day until signIn refresh
		private int _SignInDelivered = 0;
		private int _SignInReceived = 0;
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Properties
		// server side data mocker
		private float _UnityTimerSecond 				= -1;
		private float _ServerSpeed						= 1f;
		public string[,] FakeSocialInfo = new string[,]	{	
				{ "Yu,\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "螦蝀\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "Ｙ ．\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "?\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ "Oops!!\t", "http://203.0.113.49/images/robot/13.jpg" }, 
				{ "想解\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "y。\t", "http://203.0.113.49/images/robot/18.jpg" }, 
				{ "璐大宝 \t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "单身狗，\t", "http://203.0.113.49/images/robot/13.jpg" }, 
				{ "三毛°\t", "http://203.0.113.49/images/robot/11.jpg" }, 
				{ "嗜睡へ\t", "http://203.0.113.49/images/robot/13.jpg" }, 
				{ "?南不倒\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "Hi\t", "http://203.0.113.49/images/robot/10.jpg" }, 
				{ "Mr. Zhang\t", "http://203.0.113.49/images/robot/15.jpg" }, 
				{ "陌然”\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "起点°\t", "http://203.0.113.49/images/robot/16.jpg" }, 
				{ "人贩子ゝ\t", "http://203.0.113.49/images/robot/32.jpg" }, 
				{ "ι须臾。ζ\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "北岛旧梦，\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "旧言虐心ヾ\t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "烂好人\t", "http://203.0.113.49/images/robot/4.jpg" }, 
				{ "离人 ,\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "社会你九爹\t", "http://203.0.113.49/images/robot/33.jpg" }, 
				{ "社会你九娘\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "夜冷轩〃  \t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "﹏?è??\t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "ジ爷丶狠拽彡\t", "http://203.0.113.49/images/robot/23.jpg" }, 
				{ "路人乙。\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "期待.......\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "NG。\t", "http://203.0.113.49/images/robot/31.jpg" }, 
				{ "麦_   琪. \t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "善变\t", "http://203.0.113.49/images/robot/10.jpg" }, 
				{ "勿念\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "由题可知i\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "【孅】\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "〃关键我是2了\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "Eternal＇?Fool\t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "P .           \t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "yang  ゝ/yb\t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "か执著つ\t", "http://203.0.113.49/images/robot/1.jpg" }, 
				{ "阿由。\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "　 ゛劉小穻\t", "http://203.0.113.49/images/robot/10.jpg" }, 
				{ "我记得  。\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "小黑.\t", "http://203.0.113.49/images/robot/29.jpg" }, 
				{ "颜枫\t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "灼灼一笑      \t", "http://203.0.113.49/images/robot/1.jpg" }, 
				{ ".*★*.     \t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "薄荷心凉╰\t", "http://203.0.113.49/images/robot/8.jpg" }, 
				{ "不相為謀、\t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "关系式\t", "http://203.0.113.49/images/robot/33.jpg" }, 
				{ "假面\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "木木鱼。\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "千回百转、\t", "http://203.0.113.49/images/robot/26.jpg" }, 
				{ "無心。\t", "http://203.0.113.49/images/robot/33.jpg" }, 
				{ "星\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ ".过路人与稻草人\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ "Or so.     \t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "ら°    特特c  *\t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "路人甲\t", "http://203.0.113.49/images/robot/13.jpg" }, 
				{ "唇宅男\t", "http://203.0.113.49/images/robot/19.jpg" }, 
				{ "过瘾\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "累觉不爱\t", "http://203.0.113.49/images/robot/19.jpg" }, 
				{ "丿Mars丶丨灬奋斗\t", "http://203.0.113.49/images/robot/11.jpg" }, 
				{ "囚砂。\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "失落    的心＊*\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "朽\t", "http://203.0.113.49/images/robot/26.jpg" }, 
				{ "忧郁深沉无所谓ヽ\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "宇\t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "Adventure.\t", "http://203.0.113.49/images/robot/33.jpg" }, 
				{ "Fly.  \t", "http://203.0.113.49/images/robot/17.jpg" }, 
				{ "wＨy℡      \t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "You’re a jerk! ?\t", "http://203.0.113.49/images/robot/8.jpg" }, 
				{ "阿友人\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "　　     步入成年\t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "ゞ浮生ヽ仅为红颜醉\t", "http://203.0.113.49/images/robot/29.jpg" }, 
				{ "继 续゛\t", "http://203.0.113.49/images/robot/17.jpg" }, 
				{ "矫 情 の 小 正 太\t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "冞饭\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "噬心先生     \t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "我娘他儿子最帅＇’\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "惜ˇ\t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "也许-\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "怎样咬我啊。\t", "http://203.0.113.49/images/robot/15.jpg" }, 
				{ "Kai\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "大飞先森\t", "http://203.0.113.49/images/robot/20.jpg" }, 
				{ "火  焰\t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "　　 　 　 　火火火。\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "空  白‵\t", "http://203.0.113.49/images/robot/8.jpg" }, 
				{ "冷眸。\t", "http://203.0.113.49/images/robot/23.jpg" }, 
				{ "狸说 丶\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "某ζ????????人  \t", "http://203.0.113.49/images/robot/19.jpg" }, 
				{ "木、木 \t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "路人丙\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ "　     七年梦 。\t", "http://203.0.113.49/images/robot/15.jpg" }, 
				{ "俗不可耐°\t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "无聊    \t", "http://203.0.113.49/images/robot/23.jpg" }, 
				{ "゛﹎随遇而安い\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "～↓磊 § ‰☆\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "○Oo。\t", "http://203.0.113.49/images/robot/33.jpg" }, 
				{ "Hello Goodbye\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "M?$ery 。\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "M5\t", "http://203.0.113.49/images/robot/31.jpg" }, 
				{ "Miracle丶\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ "Mr. Zhang\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "Q　ˇ\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "あいしてる 、\t", "http://203.0.113.49/images/robot/20.jpg" }, 
				{ "霸爹?\t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "君无悔\t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "空空的云～\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "烂命@\t", "http://203.0.113.49/images/robot/17.jpg" }, 
				{ "迷茫 ℡\t", "http://203.0.113.49/images/robot/17.jpg" }, 
				{ "奶糖╮\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "人艰不拆。\t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "瑞.\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "山   鬼\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "时光_\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "未\t", "http://203.0.113.49/images/robot/11.jpg" }, 
				{ "稳当\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "燿光俠i\t", "http://203.0.113.49/images/robot/19.jpg" }, 
				{ "樱空释~\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "鱼\t", "http://203.0.113.49/images/robot/32.jpg" }, 
				{ "朕\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "′花泽泪ら　　　\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ "-cyc`╮\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "Miss.魏゜、\t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "Mr . Li\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "X-X   Tzimisce.\t", "http://203.0.113.49/images/robot/4.jpg" }, 
				{ "グ我心留ヾ\t", "http://203.0.113.49/images/robot/8.jpg" }, 
				{ "爱你如初\t", "http://203.0.113.49/images/robot/8.jpg" }, 
				{ "残缺\t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "反复无常丶\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "黑        ·白\t", "http://203.0.113.49/images/robot/16.jpg" }, 
				{ "很傻很天真  ?°  \t", "http://203.0.113.49/images/robot/16.jpg" }, 
				{ "灬只为你守候  Yang\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "诫自己。\t", "http://203.0.113.49/images/robot/32.jpg" }, 
				{ "蓝朋友\t", "http://203.0.113.49/images/robot/32.jpg" }, 
				{ "命运如此何必在意\t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "陌然…\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "暮北\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "暖阳。\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "深海尘埃。\t", "http://203.0.113.49/images/robot/8.jpg" }, 
				{ "享受时光\t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "泫° \t", "http://203.0.113.49/images/robot/22.jpg" }, 
				{ "一场梦！\t", "http://203.0.113.49/images/robot/11.jpg" }, 
				{ "衣冠禽兽、\t", "http://203.0.113.49/images/robot/18.jpg" }, 
				{ "远处看不尽的风景\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "占欲她心i   \t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "长情。\t", "http://203.0.113.49/images/robot/15.jpg" }, 
				{ "? 旧事如天远\t", "http://203.0.113.49/images/robot/3.jpg" }, 
				{ "^O^\t", "http://203.0.113.49/images/robot/16.jpg" }, 
				{ "≮无敌≯\t", "http://203.0.113.49/images/robot/11.jpg" }, 
				{ "★BENNY★\t", "http://203.0.113.49/images/robot/20.jpg" }, 
				{ "Autism丶\t", "http://203.0.113.49/images/robot/24.jpg" }, 
				{ "gravity\t", "http://203.0.113.49/images/robot/11.jpg" }, 
				{ "Liquor .\t", "http://203.0.113.49/images/robot/26.jpg" }, 
				{ "Ren  天生属黄瓜欠拍ゆ\t", "http://203.0.113.49/images/robot/32.jpg" }, 
				{ "ShenMeGui.   \t", "http://203.0.113.49/images/robot/15.jpg" }, 
				{ "Smile\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "Ｕnintended 丶 \t", "http://203.0.113.49/images/robot/1.jpg" }, 
				{ "ZE -1989\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "い黑白世界つ\t", "http://203.0.113.49/images/robot/18.jpg" }, 
				{ "っ倩 児°\t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "ぺ灬冬庢\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "度\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "高冷i\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "滾開莪洧煞氣 !\t", "http://203.0.113.49/images/robot/2.jpg" }, 
				{ "恨世\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "久伴不如酒伴 °\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "君当如竹\t", "http://203.0.113.49/images/robot/10.jpg" }, 
				{ "岚冰\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "男人的酒女人的泪。\t", "http://203.0.113.49/images/robot/31.jpg" }, 
				{ "视线里都是你 *\t", "http://203.0.113.49/images/robot/18.jpg" }, 
				{ "　逝@\t", "http://203.0.113.49/images/robot/3.jpg" }, 
				{ "微笑吧。\t", "http://203.0.113.49/images/robot/28.jpg" }, 
				{ "唯一\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "楔子。\t", "http://203.0.113.49/images/robot/7.jpg" }, 
				{ "#NAME?\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "妖精の尾巴\t", "http://203.0.113.49/images/robot/3.jpg" }, 
				{ "伊如初，\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "　　 臆怔╮\t", "http://203.0.113.49/images/robot/21.jpg" }, 
				{ "゛  （   ?飛妳布起つ\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "、自由\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "?″  Corner\t", "http://203.0.113.49/images/robot/33.jpg" }, 
				{ "?丶_____离觞\t", "http://203.0.113.49/images/robot/17.jpg" }, 
				{ "~    Y＆H       浩、~\t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "¨Sam Doe?﹎\t", "http://203.0.113.49/images/robot/3.jpg" }, 
				{ "┏ (^ω^)=?\t", "http://203.0.113.49/images/robot/4.jpg" }, 
				{ "·T-yu\t", "http://203.0.113.49/images/robot/3.jpg" }, 
				{ "☆?☆恩恩\t", "http://203.0.113.49/images/robot/25.jpg" }, 
				{ "24K 小萱\t", "http://203.0.113.49/images/robot/16.jpg" }, 
				{ "C  X\t", "http://203.0.113.49/images/robot/27.jpg" }, 
				{ "＇＇Delusion、?\t", "http://203.0.113.49/images/robot/12.jpg" }, 
				{ "End \t", "http://203.0.113.49/images/robot/14.jpg" }, 
				{ "face the facts\t", "http://203.0.113.49/images/robot/10.jpg" }, 
				{ "Fuck you?\t", "http://203.0.113.49/images/robot/17.jpg" }, 
				{ "HFL. Dargon\t", "http://203.0.113.49/images/robot/6.jpg" }, 
				{ "　　L.\t", "http://203.0.113.49/images/robot/9.jpg" }, 
				{ "Me gustas    - .-\t", "http://203.0.113.49/images/robot/5.jpg" }, 
				{ "T。   我低头就好。\t", "http://203.0.113.49/images/robot/13.jpg" }, 
				{ "WSCZB\t", "http://203.0.113.49/images/robot/1.jpg" }, 
				{ "zhAn / Yu .\t", "http://203.0.113.49/images/robot/23.jpg" }, 
				{ "ぃ再拽你也是畜生\t", "http://203.0.113.49/images/robot/10.jpg" }, 
				{ "こ 空心情っ℡\t", "http://203.0.113.49/images/robot/30.jpg" }, 
				{ "安分男人\t", "http://203.0.113.49/images/robot/3.jpg" }, 
				{ "安于现状＂\t", "http://203.0.113.49/images/robot/30.jpg" }, 
			};

		// player local data
		public int Second { get { return _Seconds; } }
		public int Day { get { return GetDay(_Seconds); } }
		public string Date
		{
			get
			{
				string ret = string.Empty;
				int sec = _Seconds;
				ret += sec / SecPerDay;
				sec %= SecPerDay;
				ret += "/" + sec / SecPerHour;
				sec %= SecPerHour;
				ret += "/" + sec / SecPerMin;
				return ret;
			}
		}
		public int GetDay(int s)				{ return s / SecPerDay; }
		private int MailUnieuqId
		{
			get
			{
				return _MailUniqueId++;
			}
		}
		public List<IxvaZo.MailData> GetMailList()
		{
			if(_MailLastDeliverDay != Day)
			{
				while(_MailLastDeliverDay < Day)
				{
					_MailLastDeliverDay++;
					IxvaZo.MailData mail = new IxvaZo.MailData();
					mail.Id = MailUnieuqId; mail.Sender = "Jone Snow";
					mail.Title = "测试Daily Mail " + _MailLastDeliverDay.ToString();
					mail.DeliverTime = QsTimeUtil.LocalTimeStamp; mail.DisposeTime = QsTimeUtil.LocalTimeStamp + 172800;// two days
					mail.Type = IxvaZo.MailType.SystemMail; mail.ReadBehaviour = IxvaZo.MailReadBehivour.Dispose; mail.State = IxvaZo.MailState.UnRead;
					mail.Content = "Congratulations you win";
					int rand = UnityEngine.Random.Range(1, 5);
					for(int i = 0; i < rand; ++i)
					{
						mail.RewardId.Add(UnityEngine.Random.Range(0, 2) % 2 == 0 ? 10002 : 10001);
						mail.RewardCount.Add(300);
					}
					MailList.Add(mail);
				}
				IxvaZo.MailData announcement = new IxvaZo.MailData();
				announcement.Id = MailUnieuqId; announcement.Sender = "42"; announcement.Title = "Test Announcement";
				announcement.Content = "This is just a test announcement.\nBala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala BalaBala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala BalaBala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala BalaBala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala BalaBala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala Bala";
				announcement.DeliverTime = QsTimeUtil.LocalTimeStamp; announcement.DisposeTime = QsTimeUtil.LocalTimeStamp + 172800;// two days
				announcement.Type = IxvaZo.MailType.Announcement; announcement.ReadBehaviour = IxvaZo.MailReadBehivour.Dispose; announcement.State = IxvaZo.MailState.UnRead;
				MailList.Add(announcement);
			}
			return MailList;
		}
		public List<IxvaZo.BroadcastData> GetBroadcastList()
		{
			return MockServerConf.Ins.m_Broadcasts;
		}
		public void ReadMail(int mailId)
		{
		    IxvaZo.MailData readMail = MailList.Find(delegate (IxvaZo.MailData element) { return element.Id == mailId; } );
			if(readMail == null)
			{
				Debuger.LogWarning("Local Mail Server ReadMail not found");
				return;
			}
			MailList.Remove(readMail);
		}
		public void ReadAll()
		{
			MailList.Clear();
		}
		public int GetNextMidNightSec()
		{
			int ceiling = _Seconds + SecPerDay;
			ceiling = ceiling - ceiling % SecPerDay + 1;
			return ceiling;
		}
		public int SignInDelivered 	{ get { SignInUpdate(); return _SignInDelivered - _SignInOutDated;} }
		public int SignInRecievied 	{ get { SignInUpdate(); return _SignInReceived - _SignInOutDated; } }
		private void SignInUpdate()
		{
			_SignInDelivered = Day;
			if(Day - _SignInOutDated > DayPerMonth)
			{
				_SignInOutDated += DayPerMonth;
				_SignInReceived = _SignInOutDated;
			}
		}
		public List<IxvaZo.SignGiftData> SignInGifts		
		{ 
			get 
			{
				List<IxvaZo.SignGiftData> ret = new List<IxvaZo.SignGiftData>();
				for(int i = 0; i < DayPerMonth; ++i)
				{
					IxvaZo.SignGiftData gift = new IxvaZo.SignGiftData();
					switch(i % 3)
					{
						case 0:
							int j = i / 3;
							gift.RewardId = 10002;
							gift.RewardCnt = ((j + 1) / 2 + 1) * 100;
							gift.CntMulti = 1;
							break;
						case 1:
							int k = i / 3;
							gift.RewardId = 10001;
							gift.RewardCnt = ((k + 1) / 2 + 1) * 1000;
							gift.CntMulti = 1;
							break;
						case 2:
							int m = i / 3;
							gift.RewardId = 10002;
							gift.RewardCnt = ((m + 1) / 2 + 1) * 50;
							gift.CntMulti = 1;
							break;
					}
					ret.Add(gift);
				}
				return ret;
			} 
		}
		public void SignInTakeGift()
		{
			_SignInReceived++;
			if(_SignInReceived > _SignInDelivered)
				Debuger.LogError("Local Server SignIn data wrong");
		}
		public void IncDay()
		{
			Debuger.Log("Qs Local Server: One Day passed");
			_Seconds += SecPerDay;
			
			IxvaZo.IOperation op = new IxvaZo.QsNetOpHelper.SyncDailyData();
			op.Execute(); // executed right-away
		}
		public void IncHour()
		{
			Debuger.Log("Qs Local Server: One Hour passed");
			_Seconds += SecPerHour;

			IxvaZo.IOperation op = new IxvaZo.QsNetOpHelper.SyncDailyData();
			op.Execute(); // executed right-away
		}
		public void IncMinite()
		{
			Debuger.Log("Qs Local Server: One Minite passed");
			_Seconds += SecPerMin;
			
			IxvaZo.IOperation op = new IxvaZo.QsNetOpHelper.SyncDailyData();
			op.Execute(); // executed right-away
		}

		private int _MailLastDeliverDay = -1;
		private int _MainlineDay = -1;

		private IxvaZo.MainLineGiftData mainlineGift;

		private IxvaZo.MainLineGiftData MainLineGiftGenerateRandom()
		{
			mainlineGift = new IxvaZo.MainLineGiftData();

			mainlineGift.Id = 0;
			mainlineGift.CanReceive = true;
			mainlineGift.Rewards.Clear();
			var count = UnityEngine.Random.Range(1, 5);
			for( int i = 0; i < count; i++)
			{
				var reward = new IxvaZo.MainLineGiftData.RewardData(
					UnityEngine.Random.Range(21001, 21006),
					UnityEngine.Random.Range(1, 10)
				);
				mainlineGift.Rewards.Add(reward);
			}

			return mainlineGift;
		}

		public bool TakeCurMainlineGift()
		{
			mainlineGift.CanReceive = false;
			return true;
		}

		public IxvaZo.MainLineGiftData GetCurMainlineGift()
		{
			if(_MainlineDay != Day)
			{
				mainlineGift = MainLineGiftGenerateRandom();

				_MainlineDay = Day;
			}

			return mainlineGift;
		}

		private class SvPlayerRecord
		{
			public int DiamondNum;
			public int CoinNum;
			public int KeyNum;
			public int KeyLastGenSec;
		}

		private const int DiamondMax = 99999;
		private const int CoinMax = 999999;
		private bool _DiamondNumQuery = false;
		private bool _CoinNumQuery = false;

		private int _UniqueInsId = 0;

		private List<IxvaZo.MailData> MailList = new List<IxvaZo.MailData>();
		private SvPlayerRecord _PlayerRecord= new SvPlayerRecord();

		private void SvInitPreInit()
		{
			_ServerSpeed = MockServerConf.Ins.ServerSpeed;
			switch(SimMode)
			{
				case SvMode.Zero:
				case SvMode.Rich:
				case SvMode.Custom:
					_Seconds = 100 * SecPerDay;		// 100 day
					break;
				case SvMode.Persistent:
					_Seconds = 100 * SecPerDay;		// 100 day
					break;
			}
		}
		private void SvInitMailModule()
		{
			switch(SimMode)
			{
				case SvMode.Zero:
				case SvMode.Rich:
				case SvMode.Custom:
					_MailLastDeliverDay = 90;
					_MailUniqueId = 0;
					break;
				case SvMode.Persistent:
					_MailLastDeliverDay = -1;
					_MailUniqueId = 0;
					break;
			}
		}
		private void SvInitSignModule()
		{
			switch(SimMode)
			{
				case SvMode.Zero:
				case SvMode.Rich:
				case SvMode.Custom:
					_SignInOutDated = Day;
					_SignInDelivered = Day;
					_SignInReceived = Day;
					break;
				case SvMode.Persistent:
					_SignInOutDated = Day;
					_SignInDelivered = Day;
					_SignInReceived = Day;
					break;
			}
		}
		private void SvInitPlayerModule()
		{
			switch(SimMode)
			{
				case SvMode.Zero:
					_PlayerRecord.DiamondNum = 0;
					_PlayerRecord.CoinNum = 0;
					_PlayerRecord.KeyNum = KeyAutoGenMaxNum;
					_PlayerRecord.KeyLastGenSec = -1;
					break;
				case SvMode.Rich:
					_PlayerRecord.DiamondNum = DiamondMax;
					_PlayerRecord.CoinNum = CoinMax;
					_PlayerRecord.KeyNum = KeyAutoGenMaxNum;
					_PlayerRecord.KeyLastGenSec = -1;
					break;
				case SvMode.Custom:
					_PlayerRecord.DiamondNum = MockServerConf.Ins.DiamondNum;
					_PlayerRecord.CoinNum = MockServerConf.Ins.CoinNum;
					_PlayerRecord.KeyNum = KeyAutoGenMaxNum;
					_PlayerRecord.KeyLastGenSec = -1;
					break;
				case SvMode.Persistent:
					_PlayerRecord.DiamondNum = 0;
					_PlayerRecord.CoinNum = 0;
					_PlayerRecord.KeyNum = KeyAutoGenMaxNum;
					_PlayerRecord.KeyLastGenSec = -1;
					break;
			}
		}

		public void Update()
		{
			if(UnityEngine.Time.time - _UnityTimerSecond >= 1 * (1 / _ServerSpeed))
			{
				_UnityTimerSecond = UnityEngine.Time.time;
				_Seconds++;													// second
			}
		}

		public bool Enabled
		{
			get
			{
			    INetOperator netOperator =NetManager.Instance();
				return !netOperator.IsEnabled();
			}
		}

		public void FastFoward(int sec)		// dubug
		{
			if(Enabled)
			{
				_Seconds += sec;

				IxvaZo.IOperation op = new IxvaZo.QsNetOpHelper.SyncDailyData();
				op.Execute(); // executed right-away
			}
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Init
		public void Init()
		{
			if(Inited)
				return;
			Inited = true;

			SvInitPreInit();						// date is required to init other components
			SvInitPlayerModule();
			SvInitSignModule();
			SvInitMailModule();
			SvInitTaskModule();
			SvInitPropModule();
			SvInitBattleModule();
			SvInitKnightModule();
			SvInitPetModule();
			SvInitLotteryModule();

			SvInitPvpModule();
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Player
		public int DiamondCnt
		{
			get 
			{ 
				if(!_DiamondNumQuery)
				{
					_DiamondNumQuery = true;
					return _PlayerRecord.DiamondNum;
				}
				return IxvaZo.Player.Ins.Asset.Diamond.Number;
			}
		}
		public int CoinCnt
		{
			get 
			{ 
				if(!_CoinNumQuery)
				{
					_CoinNumQuery = true;
					return _PlayerRecord.CoinNum;
				}
				return IxvaZo.Player.Ins.Asset.Coin.Number;
			}
		}
		public int KeyCnt
		{
			get 
			{
				UpdateKeyData();
				return _PlayerRecord.KeyNum;
			}
		}

		private void UpdateKeyData()
		{
			while(_PlayerRecord.KeyNum < KeyAutoGenMaxNum && _Seconds > _PlayerRecord.KeyLastGenSec + KeyGenInterval)
			{
				_PlayerRecord.KeyNum++;
				_PlayerRecord.KeyLastGenSec += KeyGenInterval;
			}
			if(_PlayerRecord.KeyNum == KeyAutoGenMaxNum)
			{
				_PlayerRecord.KeyLastGenSec = _Seconds;
			}
		}
		public int KeyNextGenInterval
		{ 
			get
			{
				if(KeyCnt >= KeyAutoGenMaxNum)
					return int.MaxValue;

				UpdateKeyData();
				return _PlayerRecord.KeyLastGenSec + KeyGenInterval - _Seconds;
			}
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Battle Mgr
		// Key related
		public int DecKey(int num = 1)
		{
			_PlayerRecord.KeyNum = KeyCnt - num;
			return _PlayerRecord.KeyNum;
		}
		public void SetServerKeyNumTrick(int num)
		{
			_PlayerRecord.KeyNum = num;
		}

		public SvBFieldRecord GetBattleFieldRec(int fieldId)
		{
			SvBFieldRecord ret = _BFRecords[fieldId];
			if(_BattleLastEnterDay != Day)
			{
				ret.NumWinTdy = 0;
			}
			return ret;
		}
		public SvBChapterRecord GetBattleChapterRec(int chapterId)
		{
			if(!_BCRecords.ContainsKey(chapterId))
				return new SvBChapterRecord(0);

			SvBChapterRecord ret = _BCRecords[chapterId];
			if(_BattleLastEnterDay != Day)
			{
				ret.NumWinTdy = 0;
			}
			return ret;
		}

		public class SvDrop
		{
			public int Id;
			public int Cnt;
			public int OverrideId = -1;
			public int OverrideCnt = -1;

			public SvDrop(int id, int cnt)
			{
				Id = id;
				Cnt = cnt;
			}
		}

		public SvDrop GenerateGameProp(int protoId, int param)
		{
			FendaTix.IBaseModel m = FendaTix.ModelHub.Ins.GetModel<FendaTix.IBaseModel>(protoId);
			if(m == null)
				return null;

			if(m.Singleton)
			{
				// param = count
				return new SvDrop(protoId, param);
			}
			else
			{
				// param = amount
				if(param != 1)
				{
					Debuger.LogWarning(string.Format("Single instanced({0}) should be delivered one by one.({1})", protoId, param));
				}
				int uniqueId = GetUniqueInsId();
				return new SvDrop(protoId, uniqueId);
			}
		}

		public void EnterBattle(int fieldId)
		{
			DecKey(FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>(fieldId).KeyRequired);
		}
		public List<SvDrop> UploadBattleData(int fieldId, int Stars, int Score, int BossKilled, int CoinGet, int Distance)
		{
			if(_ActivePvpRecord != null)
			{
				IxvaZo.PvpArena parena = IxvaZo.PvpData.Ins.Arenas.Find(delegate (IxvaZo.PvpArena x) { return x.QsID == _ActivePvpRecord.ArenaId; } );
				if(parena.BattleFieldId == fieldId)
				{
					_ActivePvpRecord.MockResult();
				}
				_ActivePvpRecord = null;
			}
			if(_BattleLastEnterDay != Day)
			{
				foreach(SvBFieldRecord r in _BFRecords.Values)
					r.NumWinTdy = 0;
				foreach(SvBChapterRecord r in _BCRecords.Values)
					r.NumWinTdy = 0;
			}
			_BattleLastEnterDay = Day; // assume that StarNum will not be uploaded when lose
			SvBFieldRecord rec = _BFRecords[fieldId];
			FendaTix.BattleField model = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>(fieldId);
			rec.BattleState = Mathf.Max(rec.BattleState, Stars);
			if(Stars > 0)
			{
				rec.NumWinTdy++;
				if(_BCRecords.ContainsKey(model.ChapterId))
				{
					SvBChapterRecord crec = _BCRecords[model.ChapterId];
					crec.NumWinTdy++;
				}
			}

			List<SvDrop> ret = new List<SvDrop>();
			if(Stars != 0)
			{
				for(int i = 0; i < model.Drops.Count; ++i)
				{
					FendaTix.BattleDrop drop = model.Drops[i];
					int randNum = UnityEngine.Random.Range(0, 100);
					bool loot = false;
					foreach(FendaTix.DropCandidate c in drop.Candidates)
					{
						if(c.Prob + rec.SpDropFailCounts[i] * 
							c.ProbGainOnFail > randNum)
						{
							loot = true;
							ret.Add(new SvDrop(c.Id, c.Cnt));
							break;
						}
						randNum -= c.Prob;
					}
					rec.SpDropFailCounts[i] = loot ? 0 : rec.SpDropFailCounts[i] + 1;
				}
			}
			return ret;
		}

		public class SvBFieldRecord
		{
			public int NumWinTdy;
			public int BattleState;

			public int[] SpDropFailCounts;

			public SvBFieldRecord()
				: this(0, 0, 0)
			{ }
			public SvBFieldRecord(int spDropNum)
				: this(0, 0, spDropNum)
			{ }
			public SvBFieldRecord(int winTdy, int state, int spDropNum)
			{
				NumWinTdy = winTdy;
				BattleState = state;
				SpDropFailCounts = new int[spDropNum];
				for(int i = 0; i < SpDropFailCounts.Length; ++i)
				{
					SpDropFailCounts[i] = 0;
				}
			}
		}
		public class SvBChapterRecord
		{
			public int NumWinTdy;
			public SvBChapterRecord(int cpd)
			{
				NumWinTdy = cpd;
			}
		}

		private void SvInitBattleModule()
		{
			int normalBound = 0;
			int hardBound = 0;
			foreach(FendaTix.BattleChapter c in FendaTix.ModelHub.Ins.GetModels<FendaTix.BattleChapter>())
			{
				if(c.ModeId == 100004)
				{
					SvBChapterRecord rec = new SvBChapterRecord(0);
					_BCRecords.Add(c.ProtoID, rec);
				}
			}
			switch(SimMode)
			{
				case SvMode.Zero:
				{
					foreach(FendaTix.BattleField m in FendaTix.ModelHub.Ins.GetModels<FendaTix.BattleField>())
					{
						SvBFieldRecord rec = new SvBFieldRecord(0, 0, m.Drops.Count);
						_BFRecords.Add(m.ProtoID, rec);
					}
					break;
				}
				case SvMode.Rich:
				{
					foreach(FendaTix.BattleField m in FendaTix.ModelHub.Ins.GetModels<FendaTix.BattleField>())
					{
						SvBFieldRecord rec = new SvBFieldRecord(0, 3, m.Drops.Count);
						_BFRecords.Add(m.ProtoID, rec);
					}
					break;
				}
				case SvMode.Custom:
				{
					normalBound = MockServerConf.Ins.BattleNormalPending;
					hardBound = MockServerConf.Ins.BattleHardPending;
					foreach(FendaTix.BattleField m in FendaTix.ModelHub.Ins.GetModels<FendaTix.BattleField>())
					{
						SvBFieldRecord rec = new SvBFieldRecord(m.Drops.Count);
						rec.NumWinTdy = 0;
						switch(m.ModeId)
						{
							case 100001:
								rec.BattleState = m.ModeLevel <= normalBound ? 3 : 0;
								break;
							case 100002:
								rec.BattleState = m.ModeLevel <= hardBound ? 3 : 0;
								break;
							default:
								rec.BattleState = 0;
								break;
						}
						_BFRecords.Add(m.ProtoID, rec);
					}
					break;
				}
				case SvMode.Persistent:
				{
					foreach(FendaTix.BattleField m in FendaTix.ModelHub.Ins.GetModels<FendaTix.BattleField>())
					{
						SvBFieldRecord rec = new SvBFieldRecord(0, 0, m.Drops.Count);
						_BFRecords.Add(m.ProtoID, rec);
					}
					break;
				}
			}
		}

		private int _BattleLastEnterDay = -1;// debug
		// Key: battleField proto id; Value: battle state
		private Dictionary<int, SvBFieldRecord> _BFRecords = new Dictionary<int, SvBFieldRecord>();
		// Key: chapter proto id; Value: finished rad elite battle #
		private Dictionary<int, SvBChapterRecord> _BCRecords = new Dictionary<int, SvBChapterRecord>();
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Public MockServer Methods
		public int GetPropNumber(int propId)
		{
			if(!_PropNumberQuery.Contains(propId))
			{
				_PropNumberQuery.Add(propId);

				FendaTix.IBaseModel bs = FendaTix.ModelHub.Ins.GetModel<FendaTix.IBaseModel>(propId);
				if(bs == null)
					return 0;

				if(bs.DataType.Equals(QsType.Equip))		// no query of number
					return 0;
				if(bs.DataType.Equals(QsType.EndlessProps))	// endless
					return 0;

				if(bs.DataType.Equals(QsType.RMB))			// master of game
					return 99999999;

				switch(SimMode)
				{
					case SvMode.Zero:
						return 0;
					case SvMode.Rich:
						FendaTix.ICountableModel co = bs as FendaTix.ICountableModel;
						return co != null ? co.NumberMax : 0;
					case SvMode.Custom:
						return 35;
					case SvMode.Persistent:

						return 0;
				}

				return 0;
			}
			else
			{
				return IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.ICountable>(propId).Number;
			}
		}
		public int GetUniqueInsId()
		{
			return _UniqueInsId++;
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Local Prop Utils
		private bool _EquipListQuery = false;

		public class SvEquipRecord
		{
			public int ProtoId;
			public int InsId;
			public int Level;
			public int Exp;
			
			public SvEquipRecord(int pid, int iid, int level)
			{
				ProtoId = pid;
				InsId = iid;
				Level = level;
			}
		}
		public List<SvEquipRecord> GetEquipList()
		{
			List<SvEquipRecord> ret = new List<SvEquipRecord>();
			// db not intialized: build from models
			if(!_EquipListQuery)	
			{
				IList<FendaTix.EquipModel> lst = FendaTix.ModelHub.Ins.GetModels<FendaTix.EquipModel>();
				if(SimMode == SvMode.Zero)
					return ret;
				foreach(FendaTix.EquipModel e in lst)
				{
					ret.Add(new SvEquipRecord(e.ProtoID, GetUniqueInsId(), 0));
				}
				_EquipListQuery = true;
			}
			// db initialized: query from db
			else
			{
				List<IxvaZo.IGameProperty> lst = IxvaZo.Player.Ins.Asset.GetObjects(QsType.Equip);
				foreach(IxvaZo.IGameProperty e in lst)
				{
					IxvaZo.EquipData p = e as IxvaZo.EquipData;
					if(p == null)
						continue;
					ret.Add(new SvEquipRecord(p.ProtoID, p.InsID, p.Level));
				}
			}
			return ret;
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Prop
		private HashSet<int> _PropNumberQuery = new HashSet<int>();

		private void SvInitPropModule()
		{

		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Task
		public bool GetTaskAchieved(int taskId)
		{
			TaskRecord rec = _TaskRecords[taskId];
			if(IxvaZo.TaskHub.Ins.GetTaskById(taskId).TaskType == IxvaZo.TaskData.ETaskType.DailyTask)
			{
				if(rec.LastTaskSyncDay != Day)
				{
					rec.Achieved = false;
				}
			}
			rec.LastTaskSyncDay = Day;
			return rec.Achieved;
		}
		public void TaskComplete(int taskId)
		{
			_TaskRecords[taskId].Achieved = true;
			_TaskRecords[taskId].LastTaskSyncDay = Day;
		}
		private class TaskRecord
		{ 
			public bool Achieved;

			public int LastTaskSyncDay = -1;
		}

		private Dictionary<int, TaskRecord> _TaskRecords = new Dictionary<int, TaskRecord>();
		
		private void TaskAddHelper(List<IxvaZo.TaskData> list)
		{
			foreach(IxvaZo.TaskData task in list)
			{
				TaskRecord rec = new TaskRecord();
				rec.Achieved = false;
				rec.LastTaskSyncDay = Day;
				_TaskRecords.Add(task.QsID, rec);
			}
		}
		
		private void SvInitTaskModule()
		{
			TaskAddHelper(IxvaZo.TaskHub.Ins.LongTermTasks);
			TaskAddHelper(IxvaZo.TaskHub.Ins.DailyTasks);
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Knight
		public int KnightActiveIndex { get; private set; }
		public void KnightChangeActive(int index)
		{
			KnightActiveIndex = index;
		}

		private bool _KnightRecordQuery = false;
		private List<SvKnightRecord> _KnightRecords = new List<SvKnightRecord>();

		public class SvKnightRecord
		{
			public int KnightId;
			public bool Enabled;
			public int Lv;
			public int StarLv;
			public int[] GearId = new int[10]; 	// not equip if -1

			public SvKnightRecord()
			{
				for(int i = 0; i < GearId.Length; ++i)
					GearId[i] = -1;
			}
		}
		public List<SvKnightRecord> KnightRecords 
		{
			get
			{
				if(!_KnightRecordQuery)		// init with view setting
				{
					_KnightRecordQuery = true;
					return _KnightRecords;
				}
				else
				{
					List<SvKnightRecord> ret = new List<SvKnightRecord>();
					for(int i = 0; i < IxvaZo.Player.Ins.Asset.Knights.Count; ++i)
					{
						SvKnightRecord rec = new SvKnightRecord();
						rec.KnightId = 20001 + i;
						IxvaZo.KnightData kni = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.KnightData>(rec.KnightId);
						rec.Enabled = kni.Enabled;
						rec.Lv = kni.Level;
						rec.StarLv = kni.StarLevel;
						for(int j = 0; j < MockServerConf.Ins.KnightGearId.Length; ++j)
						{
							rec.GearId[j] = kni.GemSlotLocal[j];
						}
						
						ret.Add(rec);
					}
					return ret;

				}
			}
		}
		
		// Knight
		private void SvInitKnightModule()
		{
			for(int i = 0; i < IxvaZo.Player.Ins.Asset.Knights.Count; ++i)
			{
				SvKnightRecord rec = new SvKnightRecord();
				rec.KnightId = 20001 + i;
				rec.Enabled = (i == 0);
				_KnightRecords.Add(rec);
			}
			KnightActiveIndex = 0;

			switch(SimMode)
			{
				case SvMode.Zero:
				case SvMode.Custom:
				{
					for(int i = 0; i < IxvaZo.Player.Ins.Asset.Knights.Count; ++i)
					{
						SvKnightRecord rec = new SvKnightRecord();
						rec.KnightId = 20001 + i;
						rec.Enabled = (i == 0);
						_KnightRecords[i] = rec;
					}
					KnightActiveIndex = MockServerConf.Ins.KnightIndex;
					break;
				}
				case SvMode.Rich:
				{
					for(int i = 0; i < IxvaZo.Player.Ins.Asset.Knights.Count - 1; ++i)
					{
						SvKnightRecord rec = new SvKnightRecord();
						IxvaZo.KnightData kni = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.KnightData>(20001 + i);
						rec.KnightId = 20001 + i;
						rec.Enabled = true;
						rec.Lv = kni.NumLevelMax - 1;
						rec.StarLv = kni.NumStarLevelMax - 1;
						int[] gearBaseId = {40001 , 40101, 40201, 40301 };
						for(int j = 0; j < MockServerConf.Ins.KnightGearId.Length; ++j)
						{
							rec.GearId[j] = gearBaseId[j] + 4;
						}
						_KnightRecords[i] = rec;
					}
					KnightActiveIndex = 0;
					break;
				}
				case SvMode.Persistent:
				{
					break;
				}
			}			
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Pet
		public int PetActiveIndex { get; private set; }
		public void PetChangeActive(int index)
		{
			PetActiveIndex = index;
		}

		private bool _PetRecordQuery = false;
		private List<SvPetRecord> _PetRecords = new List<SvPetRecord>();

		public class SvPetRecord
		{
			public int PetId;
			public bool Enabled;
			public int Lv;
			public int StarLv;
			
			public SvPetRecord()
			{ }
		}
		public List<SvPetRecord> PetRecords 
		{
			get
			{
				if(!_PetRecordQuery)		// init with view setting
				{
					_PetRecordQuery = true;
					return _PetRecords;
				}
				else
				{
					List<SvPetRecord> ret = new List<SvPetRecord>();
					for(int i = 0; i < IxvaZo.Player.Ins.Asset.Pets.Count; ++i)
					{
						SvPetRecord rec = new SvPetRecord();
						rec.PetId = 30001 + i;
						IxvaZo.PetData ptd = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.PetData>(rec.PetId);
						rec.Enabled = ptd.Enabled;
						rec.Lv = ptd.Level;
						rec.StarLv = ptd.StarLevel;
						
						ret.Add(rec);
					}
					return ret;
					
				}
			}
		}

		private void SvInitPetModule()
		{
			switch(SimMode)
			{
				case SvMode.Zero:
				case SvMode.Custom:
				{
					for(int i = 0; i < IxvaZo.Player.Ins.Asset.Pets.Count; ++i)
					{
						SvPetRecord rec = new SvPetRecord();
						rec.PetId = 30001 + i;
						rec.Enabled = false;
						_PetRecords.Add(rec);
					}
					PetActiveIndex = -1;
					break;
				}
				case SvMode.Rich:
				{
					for(int i = 0; i < IxvaZo.Player.Ins.Asset.Pets.Count - 1; ++i)
					{
						IxvaZo.PetData kni = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.PetData>(30001 + i); 
						SvPetRecord rec = new SvPetRecord();
						rec.PetId = 30001 + i;
						rec.Enabled = true;
						rec.Lv = kni.NumLevelMax - 1;
						rec.StarLv = kni.NumStarLevelMax - 1;
						_PetRecords.Add(rec);
					}
					PetActiveIndex = 0;
					break;
				}
				case SvMode.Persistent:
				{
					break;
				}
			}
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region Lottery
		private void SvInitLotteryModule()
		{
			MockLotteryServer.Ins.Init();
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region PvP
		public class SvPvpRecord : IxvaZo.PvpRecord
		{
			public int svEndTime;

			public SvPvpRecord()
			{
				RecordId = MockServer.Ins.GetUniqueInsId();
				State = EState.InProgress;
				ArenaId = IxvaZo.PvpData.Ins.Arenas[UnityEngine.Random.Range(0, 
					IxvaZo.PvpData.Ins.Arenas.Count)].QsID;
				Result = 0;
				MyScore = 0;
				MyAbility = (int)IxvaZo.Player.Ins.Asset.ActiveKnight.FinalAbility;
				MyKnightId = IxvaZo.Player.Ins.Asset.ActiveKnight.ProtoID;
				MyPetId = IxvaZo.Player.Ins.Asset.ActivePet != null ? 
					IxvaZo.Player.Ins.Asset.ActivePet.ProtoID : -1;
				MyScoreGain = IxvaZo.Player.Ins.Asset.ActiveKnight.FinalScoreGain;
				
				// opponent data
				int index = UnityEngine.Random.Range(0, MockServer.Ins.FakeSocialInfo.GetLength(0));
				OpNickName = MockServer.Ins.FakeSocialInfo[index, 0];
				OpPortraitUrl = MockServer.Ins.FakeSocialInfo[index, 1];
				OpPortraitId = UnityEngine.Random.Range(1, 10);
				OpScore = 0;
				OpAbility = (int)(MyAbility * UnityEngine.Random.Range(0.8f, 1.2f));

				IList<FendaTix.KnightModel> knModelList = FendaTix.ModelHub.Ins.GetModels<FendaTix.KnightModel>();
				IList<FendaTix.PetModel> ptModelList = FendaTix.ModelHub.Ins.GetModels<FendaTix.PetModel>();
				OpKnightId = knModelList[UnityEngine.Random.Range(0, knModelList.Count - 1)].ProtoID;
				OpPetId = ptModelList[UnityEngine.Random.Range(0, ptModelList.Count - 1)].ProtoID;
				OpScoreGain = MyScoreGain;

				TimeStamp = 0;
				Result = -1;
				MyScore = UnityEngine.Random.Range(100, 1000);
				OpScore = MyScore - Result * UnityEngine.Random.Range(1, 50);

				svEndTime = QsTimeUtil.LocalTimeStamp + KeyGenInterval;
			}

			public void MockResult()
			{
				int isPending = UnityEngine.Random.Range(0, 2); // 1 / 2 will be mocked result
				if(isPending == 1)
				{
					State = EState.PendingView;
					Result = UnityEngine.Random.Range(-1, 2);
					MyScore = UnityEngine.Random.Range(100, 1000);
					OpScore = MyScore - Result * UnityEngine.Random.Range(1, 50);

					TimeStamp = QsTimeUtil.LocalTimeStamp - UnityEngine.Random.Range(10, 1000);
				}
				else
				{
					State = EState.InProgress;
					Result = UnityEngine.Random.Range(-1, 2);
					MyScore = UnityEngine.Random.Range(100, 1000);
					OpScore = MyScore - Result * UnityEngine.Random.Range(1, 50);

					svEndTime = QsTimeUtil.LocalTimeStamp + UnityEngine.Random.Range(100, 1000);
				}
			}
		}

		private void SvInitPvpModule()
		{
			_MatchingArena = null;
			SvPvpRecord pvp = null;
			for(int i = 0; i < 4; ++i)
			{
				pvp = new SvPvpRecord();
				pvp.MockResult();
				_PvpRecords.Add(pvp);
			}
		}
		private IxvaZo.PvpArena _MatchingArena = null;
		private SvPvpRecord _ActivePvpRecord = null;
		private List<SvPvpRecord> _PvpRecords = new List<SvPvpRecord>();
		
		public List<SvPvpRecord> PvpRecords
		{
			get
			{
				foreach(SvPvpRecord record in _PvpRecords)
				{
					if(record.State == IxvaZo.PvpRecord.EState.InProgress && 
					   QsTimeUtil.LocalTimeStamp > record.svEndTime)
					{
						record.State = IxvaZo.PvpRecord.EState.PendingView;
						record.TimeStamp = QsTimeUtil.LocalTimeStamp;
					}
				}
				return _PvpRecords;
			}
		}
		
		public void BeginMatching(IxvaZo.PvpArena a)
		{
			_MatchingArena = a;
		}

		public void MarkPvpRecordAsRead(int recordId)
		{
			SvPvpRecord rec = _PvpRecords.Find(delegate (SvPvpRecord x) { return x.RecordId == recordId; } );
			if(rec != null && rec.State == IxvaZo.PvpRecord.EState.PendingView)
			{
				rec.State = IxvaZo.PvpRecord.EState.Viewed;
			}
		}

		public SvPvpRecord EndMatching()
		{
			if(_MatchingArena != null)
			{
				_ActivePvpRecord = new SvPvpRecord();
				_PvpRecords.Add(_ActivePvpRecord);
				_MatchingArena = null;
			}
			else
			{
				_ActivePvpRecord = null;
			}
			return _ActivePvpRecord;
        }

		public bool CancelMatching(IxvaZo.PvpArena a)
		{
			if(_MatchingArena != null && a == _MatchingArena)
			{
				_MatchingArena = null;
				return true;
			}
			else
				return false;
		}
		#endregion
	}
}
