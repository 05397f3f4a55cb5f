/*
 * Holds the integer ids used across the game as named constants, grouped by kind into number
 * bands. Within a band the last digits mostly count up through items, tiers, levels or chapters.
 * Ids ending in a round number such as 50000 or 100000 sit just below the items of their group.
 * The class has no methods or state, and no two constants here share a value. As C# constants, the
 * values are copied into the code that uses them when that code is compiled, so changing one needs
 * those users rebuilt.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class QsGUID
{
    /// <summary>
    /// Currencies take 10001 to 10004.
    /// </summary>
    public const int Coin = 10001;
    public const int Diamond = 10002;
    public const int RMB = 10003;
    public const int Key = 10004;

    /// <summary>
    /// Ids below 10000 name categories of data. The mail, task and gift blocks each start at a
    /// multiple of ten with the general id, followed by its kinds (9010 to 9012, 9020 to 9022, 9030
    /// to 9032). The battle block runs 9001 to 9004 without such a general id.
    /// </summary>
    public const int BattleField = 9001;
    public const int BattleChapter = 9002;
    public const int BattleMode = 9003;
    public const int BattleFieldResurgence = 9004;

    public const int Mail = 9010;
    public const int SystemMail = 9011;
    public const int FriendMail = 9012;

    public const int Task = 9020;
    public const int MainlineTask = 9021;
    public const int DailyTask = 9022;

    public const int Gift = 9030;
    public const int MainlineGift = 9031;
    public const int BattleChapterGift = 9032;

    //Attribute
    public const int AttribWind = 11001;
    /// <summary>
    /// The five attributes run 11001 to 11005 in the order wind, fire, dark, water, light.
    /// </summary>
    public const int AttribFire = 11002;
    public const int AttribDark = 11003;
    public const int AttribWater = 11004;
    public const int AttribLight = 11005;

    //Equipment
    public const int WeaponEquip = 40500;
    /// <summary>
    /// Slot ids step by ten from WeaponEquip at 40500 to SaddleEquip at 40540. The numbers right
    /// after each slot id hold that slot's source items further down, as ArmourEquip 40510 is
    /// followed by ArmourSource0 at 40511.
    /// </summary>
    public const int ArmourEquip = 40510;
    public const int NecklaceEquip = 40520;
    public const int RingEquip = 40530;
	public const int SaddleEquip = 40540;

    //Knight
    public const int Knight0 = 20001;
    /// <summary>
    /// KnightN is 20001 + N, so Knight9 is 20010; KnightLobby at 20100 stands apart from that run.
    /// </summary>
    public const int Knight1 = 20002;
    public const int Knight2 = 20003;
    public const int Knight3 = 20004;
    public const int Knight4 = 20005;
    public const int Knight5 = 20006;
    public const int Knight6 = 20007;
    public const int Knight7 = 20008;
    public const int Knight8 = 20009;
    public const int Knight9 = 20010;
    public const int KnightLobby = 20100;

    /// <summary>
    /// Soul stones follow the knight numbering with 21000 in place of 20000, so Knight3SoulStone is
    /// 21004. The run stops at Knight8, with no soul stone constant for Knight9.
    /// </summary>
    public const int Knight0SoulStone = 21001;
    public const int Knight1SoulStone = 21002;
    public const int Knight2SoulStone = 21003;
    public const int Knight3SoulStone = 21004;
    public const int Knight4SoulStone = 21005;
    public const int Knight5SoulStone = 21006;
    public const int Knight6SoulStone = 21007;
    public const int Knight7SoulStone = 21008;
    public const int Knight8SoulStone = 21009;

    /// <summary>
    /// Three knight evolution items take 22001 to 22003.
    /// </summary>
    public const int KnightEvolutionDan0 = 22001;
    public const int KnightEvolutionDan1 = 22002;
    public const int KnightEvolutionDan2 = 22003;

    //Pet
    public const int Pet0 = 30001;
    /// <summary>
    /// Pets repeat the knight layout one band up: PetN is 30001 + N, and PetLobby is 30100. Pet
    /// soul stones take 31001 to 31009, stopping at Pet8, and pet evolution items take 32001 to
    /// 32003.
    /// </summary>
    public const int Pet1 = 30002;
    public const int Pet2 = 30003;
    public const int Pet3 = 30004;
    public const int Pet4 = 30005;
    public const int Pet5 = 30006;
    public const int Pet6 = 30007;
    public const int Pet7 = 30008;
    public const int Pet8 = 30009;
    public const int Pet9 = 30010;
    public const int PetLobby = 30100;

    public const int Pet0SoulStone = 31001;
    public const int Pet1SoulStone = 31002;
    public const int Pet2SoulStone = 31003;
    public const int Pet3SoulStone = 31004;
    public const int Pet4SoulStone = 31005;
    public const int Pet5SoulStone = 31006;
    public const int Pet6SoulStone = 31007;
    public const int Pet7SoulStone = 31008;
    public const int Pet8SoulStone = 31009;


    public const int PetEvolutionDan0 = 32001;
    public const int PetEvolutionDan1 = 32002;
    public const int PetEvolutionDan2 = 32003;

    //Sockets
    public const int AttackGemLv0 = 40001;
    /// <summary>
    /// Gem ids read 40000 + 100 * family + level + 1, with families attack 0, critical attack 1,
    /// rage 2 and skill 3. So AttackGemLv1 is 40002 and SkillGemLv4 is 40000 + 300 + 4 + 1 = 40305.
    /// Each family has levels 0 to 4.
    /// </summary>
    public const int AttackGemLv1 = 40002;
    public const int AttackGemLv2 = 40003;
    public const int AttackGemLv3 = 40004;
    public const int AttackGemLv4 = 40005;

    public const int CriAtkGemLv0 = 40101;
    public const int CriAtkGemLv1 = 40102;
    public const int CriAtkGemLv2 = 40103;
    public const int CriAtkGemLv3 = 40104;
    public const int CriAtkGemLv4 = 40105;

    public const int RageGemLv0 = 40201;
    public const int RageGemLv1 = 40202;
    public const int RageGemLv2 = 40203;
    public const int RageGemLv3 = 40204;
    public const int RageGemLv4 = 40205;

    public const int SkillGemLv0 = 40301;
    public const int SkillGemLv1 = 40302;
    public const int SkillGemLv2 = 40303;
    public const int SkillGemLv3 = 40304;
    public const int SkillGemLv4 = 40305;


    //equipment
    public const int EquipWeapon0 = 41000;
    /// <summary>
    /// Equipment items read 41000 + 100 * slot + tier, with slots weapon 0, armour 1, necklace 2,
    /// ring 3 and saddle 4, and tiers 0 to 10. For example, EquipRing7 is 41000 + 300 + 7 = 41307.
    /// </summary>
    public const int EquipWeapon1 = 41001;
    public const int EquipWeapon2 = 41002;
    public const int EquipWeapon3 = 41003;
    public const int EquipWeapon4 = 41004;
    public const int EquipWeapon5 = 41005;
    public const int EquipWeapon6 = 41006;
    public const int EquipWeapon7 = 41007;
    public const int EquipWeapon8 = 41008;
    public const int EquipWeapon9 = 41009;
    public const int EquipWeapon10 = 41010;

    public const int EquipArmour0 = 41100;
    public const int EquipArmour1 = 41101;
    public const int EquipArmour2 = 41102;
    public const int EquipArmour3 = 41103;
    public const int EquipArmour4 = 41104;
    public const int EquipArmour5 = 41105;
    public const int EquipArmour6 = 41106;
    public const int EquipArmour7 = 41107;
    public const int EquipArmour8 = 41108;
    public const int EquipArmour9 = 41109;
    public const int EquipArmour10 = 41110;

    public const int EquipNecklace0 = 41200;
    public const int EquipNecklace1 = 41201;
    public const int EquipNecklace2 = 41202;
    public const int EquipNecklace3 = 41203;
    public const int EquipNecklace4 = 41204;
    public const int EquipNecklace5 = 41205;
    public const int EquipNecklace6 = 41206;
    public const int EquipNecklace7 = 41207;
    public const int EquipNecklace8 = 41208;
    public const int EquipNecklace9 = 41209;
    public const int EquipNecklace10 = 41210;

    public const int EquipRing0 = 41300;
    public const int EquipRing1 = 41301;
    public const int EquipRing2 = 41302;
    public const int EquipRing3 = 41303;
    public const int EquipRing4 = 41304;
    public const int EquipRing5 = 41305;
    public const int EquipRing6 = 41306;
    public const int EquipRing7 = 41307;
    public const int EquipRing8 = 41308;
    public const int EquipRing9 = 41309;
    public const int EquipRing10 = 41310;

    /// <summary>
    /// Saddle items at 414xx are slot 4, the same order in which SaddleEquip is the fifth slot id
    /// above.
    /// </summary>
    public const int EquipSaddle0 = 41400;
    public const int EquipSaddle1 = 41401;
    public const int EquipSaddle2 = 41402;
    public const int EquipSaddle3 = 41403;
    public const int EquipSaddle4 = 41404;
    public const int EquipSaddle5 = 41405;
    public const int EquipSaddle6 = 41406;
    public const int EquipSaddle7 = 41407;
    public const int EquipSaddle8 = 41408;
    public const int EquipSaddle9 = 41409;
    public const int EquipSaddle10 = 41410;

    /// <summary>
    /// Seven equipment source ids run from 40601 to 40607, EquipSourceN being 40601 + N.
    /// </summary>
    public const int EquipSource0 = 40601;
    public const int EquipSource1 = 40602;
    public const int EquipSource2 = 40603;
    public const int EquipSource3 = 40604;
    public const int EquipSource4 = 40605;
    public const int EquipSource5 = 40606;
    public const int EquipSource6 = 40607;

    /// <summary>
    /// Fragments 0 to 8 run from 40701 to 40709, EquipFragmentN being 40701 + N.
    /// </summary>
    public const int EquipFragment0 = 40701;
    public const int EquipFragment1 = 40702;
    public const int EquipFragment2 = 40703;
    public const int EquipFragment3 = 40704;
    public const int EquipFragment4 = 40705;
    public const int EquipFragment5 = 40706;
    public const int EquipFragment6 = 40707;
    public const int EquipFragment7 = 40708;
    public const int EquipFragment8 = 40709;
    public const int EquipFragment9 = 407010;
    public const int EquipFragment10 = 407011;

    /// <summary>
    /// Per-slot sources sit right after their slot id: WeaponSourceN is WeaponEquip + 1 + N, so
    /// WeaponSource4 is 40500 + 1 + 4 = 40505.
    /// </summary>
    public const int WeaponSource0 = 40501;
    public const int WeaponSource1 = 40502;
    public const int WeaponSource2 = 40503;
    public const int WeaponSource3 = 40504;
    public const int WeaponSource4 = 40505;

    public const int ArmourSource0 = 40511;
    public const int ArmourSource1 = 40512;
    public const int ArmourSource2 = 40513;
    public const int ArmourSource3 = 40514;
    public const int ArmourSource4 = 40515;

    public const int NecklaceSource0 = 40521;
    public const int NecklaceSource1 = 40522;
    public const int NecklaceSource2 = 40523;
    public const int NecklaceSource3 = 40524;
    public const int NecklaceSource4 = 40525;

    /// <summary>
    /// Each slot has five sources, 0 to 4. By the same rule, RingSource2 is 40530 + 1 + 2 = 40533.
    /// </summary>
    public const int RingSource0 = 40531;
    public const int RingSource1 = 40532;
    public const int RingSource2 = 40533;
    public const int RingSource3 = 40534;
    public const int RingSource4 = 40535;

    public const int SaddleSource0 = 40541;
    public const int SaddleSource1 = 40542;
    public const int SaddleSource2 = 40543;
    public const int SaddleSource3 = 40544;
    public const int SaddleSource4 = 40545;

    //Trade
    public const int TradeBegin = 50000;

    /// <summary>
    /// The five stores take 50001 to 50005, directly above TradeBegin at 50000.
    /// </summary>
    public const int TradeLotteryStore = 50001;
    public const int TradeKeyStore = 50002;
    public const int TradeCoinStore = 50003;
    public const int TradeDiamondStore = 50004;
    public const int TradePropsStore = 50005;

    //Lottery
    public const int LotteryBegin = 60000;

    /// <summary>
    /// The two lotteries are 60001 and 60002, directly above LotteryBegin at 60000.
    /// </summary>
    public const int LotteryBroze = 60001;
    public const int LotteryGold = 60002;

    //props
    public const int PropsBegin = 70000;

    //random
    public const int PropsRandom = 71000;
    /// <summary>
    /// Random props take 71001 to 71009, above PropsRandom at 71000. The key props below continue
    /// the same run at 71010 to 71013, and the wipe-out card starts a new block at 72001.
    /// </summary>
    public const int RndPropsCoinGain5 = 71001;
    public const int RndPropsScoreGain5 = 71002;
    public const int RndPropsDamageGain3 = 71003;
    public const int RndPropsDamageGain5 = 71004;
    public const int RndPropsStartAutoSprint8 = 71005;
    public const int RndPropsScoreGain8 = 71006;
    public const int RndPropsScoreGain10 = 71007;
    public const int RndPropsDeadAutoSprint5 = 71008;
    public const int RndPropsStartAutoMagnet60 = 71009;

    //key
    public const int PropsStartManualSprint10 = 71010;
    public const int PropsDeadManualSprint5 = 71011;
    public const int PropsDamageGain5 = 71012;
    public const int PropsScoreGain10 = 71013;

    //wipe out
    public const int PropsWipeOutCard = 72001;

    //task
    public const int DailyTaskBegin = 80000;
    /// <summary>
    /// Task bands start at 80000 for daily tasks and 81000 for long-time tasks; no single task ids
    /// are listed here.
    /// </summary>
    public const int LongTimeTaskBegin = 81000;

    //BattleInfo
    public const int BattleDataBegin = 100000;

    //mode
    public const int BattleModeNormal = 100001;
    /// <summary>
    /// Battle data starts at 100000, and the modes take 100001 to 100005 in the order normal, hard,
    /// adventure, training, PvP.
    /// </summary>
    public const int BattleModeHard = 100002;
    public const int BattleModeAdventure = 100003;
    public const int BattleModeTraining = 100004;
    public const int BattleModePvp = 100005;

    //mode for chapter
    //normal
    public const int NormalChapter1 = 100101;
    /// <summary>
    /// Chapter ids read 100000 + 100 * mode + n, using the mode's last digit. So NormalChapter3 is
    /// 100103, HardChapter5 is 100205, TrainingChapterGem is 100402 and PvpArena4 is 100504.
    /// </summary>
    public const int NormalChapter2 = 100102;
    public const int NormalChapter3 = 100103;
    public const int NormalChapter4 = 100104;
    public const int NormalChapter5 = 100105;
    public const int NormalChapter6 = 100106;
    public const int NormalChapter7 = 100107;
    //hard
    public const int HardChapter1 = 100201;
    public const int HardChapter2 = 100202;
    public const int HardChapter3 = 100203;
    public const int HardChapter4 = 100204;
    public const int HardChapter5 = 100205;
    public const int HardChapter6 = 100206;
    public const int HardChapter7 = 100207;
    //adventure
    public const int AdventureChapter1 = 100301;
    //training
    public const int TrainingChapterCoin = 100401;
    public const int TrainingChapterGem = 100402;
    //pvp
    public const int PvpArena1 = 100501;
    public const int PvpArena2 = 100502;
    public const int PvpArena3 = 100503;
    public const int PvpArena4 = 100504;

    //area for chapter
    //easy 1
    public const int BattleEasy1  = 101001;
    /// <summary>
    /// Areas read 100000 + 1000 * group + n, where group is the number in each heading comment, so
    /// BattleEasy12 is 101012. These group numbers are not the mode digits: training coin areas are
    /// group 3 at 103xxx although training mode is 100004, and adventure areas are group 5.
    /// </summary>
    public const int BattleEasy2  = 101002;
    public const int BattleEasy3  = 101003;
    public const int BattleEasy4  = 101004;
    public const int BattleEasy5  = 101005;
    public const int BattleEasy6  = 101006;
    public const int BattleEasy7  = 101007;
    public const int BattleEasy8  = 101008;
    public const int BattleEasy9  = 101009;
    public const int BattleEasy10 = 101010;
    public const int BattleEasy11 = 101011;
    public const int BattleEasy12 = 101012;
    public const int BattleEasy13 = 101013;
    public const int BattleEasy14 = 101014;
    public const int BattleEasy15 = 101015;
    public const int BattleEasy16 = 101016;
    public const int BattleEasy17 = 101017;
    public const int BattleEasy18 = 101018;
    public const int BattleEasy19 = 101019;
    public const int BattleEasy20 = 101020;
    public const int BattleEasy21 = 101021;
    public const int BattleEasy22 = 101022;
    public const int BattleEasy23 = 101023;
    public const int BattleEasy24 = 101024;
    public const int BattleEasy25 = 101025;
    public const int BattleEasy26 = 101026;
    public const int BattleEasy27 = 101027;
    public const int BattleEasy28 = 101028;
    public const int BattleEasy29 = 101029;
    public const int BattleEasy30 = 101030;
    public const int BattleEasy31 = 101031;
    public const int BattleEasy32 = 101032;
    public const int BattleEasy33 = 101033;
    public const int BattleEasy34 = 101034;
    public const int BattleEasy35 = 101035;
    public const int BattleEasy36 = 101036;
    public const int BattleEasy37 = 101037;
    public const int BattleEasy38 = 101038;
    public const int BattleEasy39 = 101039;
    public const int BattleEasy40 = 101040;
    public const int BattleEasy41 = 101041;
    public const int BattleEasy42 = 101042;
    public const int BattleEasy43 = 101043;
    public const int BattleEasy44 = 101044;
    public const int BattleEasy45 = 101045;
    public const int BattleEasy46 = 101046;
    public const int BattleEasy47 = 101047;
    public const int BattleEasy48 = 101048;
    public const int BattleEasy49 = 101049;

    //hard 2
    public const int BattleHard1  = 102001;
    /// <summary>
    /// Hard areas mirror the easy ones at 102001 to 102049, with 49 areas in each.
    /// </summary>
    public const int BattleHard2  = 102002;
    public const int BattleHard3  = 102003;
    public const int BattleHard4  = 102004;
    public const int BattleHard5  = 102005;
    public const int BattleHard6  = 102006;
    public const int BattleHard7  = 102007;
    public const int BattleHard8  = 102008;
    public const int BattleHard9  = 102009;
    public const int BattleHard10 = 102010;
    public const int BattleHard11 = 102011;
    public const int BattleHard12 = 102012;
    public const int BattleHard13 = 102013;
    public const int BattleHard14 = 102014;
    public const int BattleHard15 = 102015;
    public const int BattleHard16 = 102016;
    public const int BattleHard17 = 102017;
    public const int BattleHard18 = 102018;
    public const int BattleHard19 = 102019;
    public const int BattleHard20 = 102020;
    public const int BattleHard21 = 102021;
    public const int BattleHard22 = 102022;
    public const int BattleHard23 = 102023;
    public const int BattleHard24 = 102024;
    public const int BattleHard25 = 102025;
    public const int BattleHard26 = 102026;
    public const int BattleHard27 = 102027;
    public const int BattleHard28 = 102028;
    public const int BattleHard29 = 102029;
    public const int BattleHard30 = 102030;
    public const int BattleHard31 = 102031;
    public const int BattleHard32 = 102032;
    public const int BattleHard33 = 102033;
    public const int BattleHard34 = 102034;
    public const int BattleHard35 = 102035;
    public const int BattleHard36 = 102036;
    public const int BattleHard37 = 102037;
    public const int BattleHard38 = 102038;
    public const int BattleHard39 = 102039;
    public const int BattleHard40 = 102040;
    public const int BattleHard41 = 102041;
    public const int BattleHard42 = 102042;
    public const int BattleHard43 = 102043;
    public const int BattleHard44 = 102044;
    public const int BattleHard45 = 102045;
    public const int BattleHard46 = 102046;
    public const int BattleHard47 = 102047;
    public const int BattleHard48 = 102048;
    public const int BattleHard49 = 102049;

    //training coin 3
    public const int TrainingCoin1 = 103001;
    /// <summary>
    /// Training coin areas take 103001 to 103006 and training gem areas 104001 to 104006, six each.
    /// </summary>
    public const int TrainingCoin2 = 103002;
    public const int TrainingCoin3 = 103003;
    public const int TrainingCoin4 = 103004;
    public const int TrainingCoin5 = 103005;
    public const int TrainingCoin6 = 103006;
    //training gem 4
    public const int TrainingGem1 = 104001;
    public const int TrainingGem2 = 104002;
    public const int TrainingGem3 = 104003;
    public const int TrainingGem4 = 104004;
    public const int TrainingGem5 = 104005;
    public const int TrainingGem6 = 104006;
    //adventure 5
    public const int AdventureField1 = 105001;
}
