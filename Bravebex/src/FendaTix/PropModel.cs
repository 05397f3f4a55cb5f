/*
 * Holds one prop's configuration values and fills them one field at a time from text. A caller
 * passes an EPropProperty key with its raw string, and Parse converts that string into the
 * matching property. Scalar fields are parsed as decimal integers. The two list fields use ':'
 * between entries, and a lone '$' means an empty array. Composition sources further split each
 * entry into an id and a count on ','.
 */
using System;


namespace FendaTix
{
    public class PropModel : BaseModel
    {

        /// <summary>
        /// Each member selects one property for Parse. The trailing comments give the array type
        /// that the list members produce.
        /// </summary>
        public enum EPropProperty
        {
            Quality,
            NumberMax,
            DropBattleIds,          // int[]
            CompTargetId,
            CompSources,      // CompSource[]
            RecycleBaseExp,
            SellCoinPrice,

        }

        public int Quality
        {
            get;
            set;
        }
        public int NumberMax
        {
            get;
            set;
        }
        public int[] DropBattleIds
        {
            get;
            set;
        }
        public int CompTargetId//合成目标ID
        {
            get;
            set;
        }
        public CompSource[] CompSources//合成源道具
        {
            get;
            set;
        }
        public int RecycleBaseExp
        {
            get;
            set;
        }
        public int SellCoinPrice
        {
            get;
            set;
        }
        /// <summary>
        /// Int32.Parse throws FormatException on bad text and OverflowException on out-of-range
        /// text, and the text must not be null. No case catches these, so one bad value aborts the
        /// whole call.
        /// </summary>
        public void Parse(EPropProperty p, string text)
        {
            switch (p)
            {
                case EPropProperty.Quality:
                    Quality = Int32.Parse(text);
                    break;
                case EPropProperty.NumberMax:
                    NumberMax = Int32.Parse(text);
                    break;
                case EPropProperty.DropBattleIds:

                    // Only an exact '$' yields an empty array. An empty string instead splits into
                    // one empty token, and Int32.Parse then throws. Example: "3:7:12" becomes {3,
                    // 7, 12}.
                    if (text.Equals("$"))
                        DropBattleIds = new int[0];
                    else
                    {
                        string[] KeyList = text.Split(':');
                        DropBattleIds = new int[KeyList.Length];
                        for (int i = 0; i < KeyList.Length; i++)
                        {
                            DropBattleIds[i] = Int32.Parse(KeyList[i]);
                        }
                    }
                    break;
                case EPropProperty.CompTargetId:
                    CompTargetId = Int32.Parse(text);
                    break;
                case EPropProperty.CompSources:
                    // The '$' rule is the same as for DropBattleIds, and here it produces a
                    // zero-length CompSource array.
                    if (text.Equals("$"))
                        CompSources = new CompSource[0];
                    else
                    {
                        string[] Csrc = text.Split(':');
                        CompSources = new CompSource[Csrc.Length];
                        for (int i = 0; i < Csrc.Length; i++)
                        {
                            // Example: "201,3:202,5" gives CompSource(201, 3) and CompSource(202,
                            // 5), in that order.
                            string[] Msrc = Csrc[i].Split(',');
                            // An entry without exactly one comma is logged and skipped. Its slot
                            // is left null while the array keeps its full length, so readers of
                            // CompSources can meet null elements.
                            if (Msrc.Length != 2)
                            {
                                Debuger.LogWarning("Combination Source Format error");
                                continue;
                            }
                            int id = int.Parse(Msrc[0]);
                            int count = Int32.Parse(Msrc[1]);
                            CompSources[i] = new CompSource(id, count);
                        }
                    }
                    break;
                case EPropProperty.RecycleBaseExp:
                    RecycleBaseExp = Int32.Parse(text);
                    break;
                case EPropProperty.SellCoinPrice:
                    SellCoinPrice = Int32.Parse(text);
                    break;
                // Reached only for an enum value that has no case above.
                default:
                    Debuger.LogError("Model property unparsed");
                    break;
            }
        }

    }
   
}
