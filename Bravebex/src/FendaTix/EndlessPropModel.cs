/*
 * Model for an endless-mode prop: the common BaseModel fields plus a count cap, an index into a
 * list of in-game buffs, a bag slot index and the buff object itself. Its own Parse overload fills
 * the first three from text. InGameBuff is not parsed and is assigned by the code that resolves
 * the index.
 */
using UnityEngine;
using FendaTix;

namespace FendaTix
{
    public class EndlessPropModel : BaseModel, ICountableModel, IEndlessPropModel
    {
        public EndlessPropModel()
        {
            // -1 means unset; EndlessPropModelConf treats any index outside its list, including
            // -1, as no buff.
            InGamePrefabId = -1;
            BagIndex = -1;
        }

        public enum EEndlessProperty
        {
            NumberMax,
            InGamePrefabId,
            BagIndex
        }

        /// <summary>
        /// Static and public, so every instance shares one value and any code can change it.
        /// </summary>
        public static int RandomBagIndex = 0;

        public int NumberMax
        {
            get;
            set;
        }


        public int InGamePrefabId
        {
            get;
            set;
        }

        public int BagIndex
        {
            get;
            set;
        }

        public PropBuffItem InGameBuff
        {
            get;
            set;
        }


        // Assign value to a property
        public void Parse(EEndlessProperty p, string text)
        {
            // The compiler picks this overload over BaseModel.Parse by the enum type of the first
            // argument; each value is read with int.Parse and throws on non-numeric text.
            switch (p)
            {
                case EEndlessProperty.NumberMax:
                    NumberMax = int.Parse(text);
                    break;
                case EEndlessProperty.InGamePrefabId:
                    InGamePrefabId = int.Parse(text);
                    break;
                case EEndlessProperty.BagIndex:
                    BagIndex = int.Parse(text);
                    break;
                default:
                    Debuger.LogError("Model property unparsed");
                    break;
            }
        }
    }
}
