/*
 * Holds the fields every item model shares: id, type, display name and description, sprite and
 * frame names, colour grade, uniqueness flag and tag. The constructor fills placeholder defaults.
 * Parse then overwrites one field at a time from a text cell, chosen by an EBaseProperty value,
 * which is how the CSV loaders fill a model column by column.
 */
using UnityEngine;

namespace FendaTix
{
    public class BaseModel : IBaseModel
    {
        #region Internal
        /// <summary>
        /// One value per common CSV column, in column order; Parse switches on these.
        /// </summary>
        public enum EBaseProperty
        {
            ProtoID,
            DataType,
            Name,
            Desc,
            UISpriteName,
            UISpriteSmall,
            UIFrameName,
            ColorGrade,
            SingleTon,
            Tag,
        }
        #endregion

        /// <summary>
        /// Chains to the typed constructor, so a model made without a type starts as UnTyped until
        /// its DataType is parsed.
        /// </summary>
        public BaseModel() : this(QsType.UnTyped)
        {
        }

        public BaseModel(QsType t)
        {
            // -1 marks a model whose id has not been set.
            ProtoID = -1;
            DataType = t;
            Singleton = false;

            Name = "UnNamed";
            Desc = "No Description";

            UISpriteName = "Unknown";
            UISpriteSmall = "Unknown";
            UIFrameName = "Default";
            ColorGrade = 0;
            Tag = string.Empty;
        }

        // Basic Attribute
        public int ProtoID { get; set; }
        // Semantic classification for the entity
        public QsType DataType { get; set; }
        // Only one instance of this type is allowed or not
        public bool Singleton { get; set; }

        // Name of UI entity.
        public string Name { get; set; }
        // Description of entity.
        public string Desc { get; set; }

        // Sprite name in atlas.
        public string UISpriteName { get; set; }
        // Small sprite name in atlas.
        public string UISpriteSmall { get; set; }

        // Sprite name of frame in atlas.
        public string UIFrameName { get; set; }

        // Color grade of UI entity.
        public int ColorGrade { get; set; }

        // Used to identify something at runtime.
        public string Tag { get; set; }

        // Assign value to a property
        public void Parse(EBaseProperty p, string text)
        {
            // Text fields are stored as given; numeric fields throw on any text int.Parse cannot
            // read, including an empty cell.
            switch (p)
            {
                case EBaseProperty.ProtoID:
                    ProtoID = int.Parse(text);
                    break;
                case EBaseProperty.DataType:
                    // Accepts QsType member names, case-sensitive, or numeric strings; anything
                    // else throws.
                    DataType = (QsType)System.Enum.Parse(typeof(QsType), text);
                    break;
                case EBaseProperty.Name:
                    Name = text;
                    break;
                case EBaseProperty.Desc:
                    Desc = text;
                    break;
                case EBaseProperty.UISpriteName:
                    UISpriteName = text;
                    break;
                case EBaseProperty.UISpriteSmall:
                    UISpriteSmall = text;
                    break;
                case EBaseProperty.UIFrameName:
                    UIFrameName = text;
                    break;
                case EBaseProperty.ColorGrade:
                    ColorGrade = int.Parse(text);
                    break;
                case EBaseProperty.SingleTon:
                    // Only the value 1 sets the flag; 0, 2 or any other integer clears it.
                    Singleton = (int.Parse(text) == 1) ? true : false;
                    break;

                case EBaseProperty.Tag:
                    Tag = text;
                    break;
                // Reached only by an EBaseProperty value cast from an integer outside the declared
                // members.
                default:
                    Debuger.LogError("Model property unparsed");
                    break;
            }
        }
    }
}
