/*
 * Resolves a text binding of the form type:object:path to an integer read by reflection, and
 * caches each resolved binding under its text. GetIntValue looks in the cache first. On a miss it
 * parses the text with QsBindSource.FromString, resolves it with BindValue into a QsBindTarget
 * holding an object and one of its properties, stores that target and reads it. Failed bindings
 * are logged and yield 0 without being cached. Reset empties the cache so that later reads bind
 * again.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace IxvaZo
{
    public class QsValueBinder : IValueBinder
    {
        /// <summary>
        /// Returns the bound property as an int, or 0 when binding fails. A failure is not cached,
        /// so each later call with the same text tries the binding again and logs again.
        /// </summary>
        public int GetIntValue(string bindString)
        {
            QsBindTarget target = null;
            _Cache.TryGetValue(bindString, out target);

            if (null != target)
                return target.GetIntValue();
            
            // Parsing happens outside BindValue's try block, so text with fewer than three parts
            // or an unknown type name throws out of this method instead of returning 0.
            QsBindSource src = QsBindSource.FromString(bindString);
            target = BindValue(src);

            if (null != target) 
            {
                _Cache.Add(bindString, target);
                return target.GetIntValue();
            }
            return 0;
        }

        /// <summary>
        /// Walks the dotted path from a root object and returns the last property together with the
        /// object that owns it. Example: GameData:42:Foo.Bar looks up id 42, reads Foo from it, and
        /// returns the Foo value with the Bar property. Any exception on the way, such as a missing
        /// type or property or a null link, is caught, logged and turned into null.
        /// </summary>
        QsBindTarget BindValue(QsBindSource src)
        {
            try
            {
                if (src.BindType == EBindType.StaticObject)
                {
                    // Type.GetType returns null for a name it cannot find, and needs an
                    // assembly-qualified name for types outside the calling assembly and mscorlib.
                    // The type found must expose a public static Ins property, which supplies the
                    // root instance.
                    var ObjectType = Type.GetType(src.BindObject);
                    var prop = ObjectType.GetProperty("Ins", BindingFlags.Static | BindingFlags.Public);
                    string[] props = src.BindString.Split('.');

                    object result = null;
                    object cur = prop.GetValue(null, null);
                    PropertyInfo info = null;

                    // result trails cur by one step, so after the loop result owns the last
                    // property, and cur, that property's current value, is not used.
                    foreach (var p in props)
                    {
                        result = cur;
                        var type = result.GetType();
                        info = type.GetProperty(p);
                        cur = info.GetValue(result, null);
                    }
                    return new QsBindTarget(result, info);
                }
                else if (src.BindType == EBindType.GameData || src.BindType == EBindType.BattleData || src.BindType == EBindType.TradeData)
                {
                    // Here the object part is an integer id; a non-numeric id throws and is caught
                    // below.
                    int id = int.Parse(src.BindObject);
                    string[] props = src.BindString.Split('.');
        
                    object result = null;
                    object cur = null;
                    PropertyInfo info = null;
        
                    // The bind type picks the store in which the id is looked up.
                    switch (src.BindType)
                    {
                        case EBindType.GameData:
                            cur = Player.Ins.Asset.GetObject<IGameProperty>(id);
                            break;
                        case EBindType.BattleData:
                            cur = Player.Ins.Records.GetObject(id);
                            break;
                        case EBindType.TradeData:
                            cur = TradeHub.Ins.GetById(id);
                            break;
                        default:
                            break;
                    }
        
                    foreach (var p in props)
                    {
                        result = cur;
                        var type = result.GetType();
                        info = type.GetProperty(p);
                        cur = info.GetValue(result, null);
                    }
                    return new QsBindTarget(result, info);
                }
                else
                {
                    // Reached for None and any other bind type; it logs and returns null without
                    // throwing.
                    FendaTix.DataUtilities.LogError(string.Format("Bind Type Error: Type({0}) Object({1}) Property({2})", 
                        src.BindType, src.BindObject, src.BindString));
                    return null;
                }
            }
            catch
            {
                FendaTix.DataUtilities.LogError(string.Format("Value Bind Error: Type({0}) Object({1}) Property({2})", 
                    src.BindType, src.BindObject, src.BindString));
                return null;
            }
        }

        public void Reset()
        {
            // Cached targets keep the owner object found at bind time, so clearing them is what
            // lets later reads pick up a replaced owner object.
            _Cache.Clear();
        }

        public class QsBindSource
        {
            public readonly EBindType BindType;
            public readonly string BindObject;
            public readonly string BindString;

            public QsBindSource(EBindType t, string obj, string prop)
            {
                BindType = t;
                BindObject = obj;
                BindString = prop;
            }

            public void Parse(string str)
            {

            }

            public static QsBindSource FromString(string bindStr)
            {
                // Splits on ':' and drops empty pieces, so "GameData::42:Count" still yields three
                // parts; any parts past the third are ignored. Enum.Parse matches the type name
                // case-sensitively.
                string[] elems = bindStr.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                EBindType type = (EBindType)Enum.Parse(typeof(EBindType), elems[0]);
                string obj = elems[1];
                string prop = elems[2];

                return new QsBindSource(type, obj, prop);
            }
        }

        /// <summary>
        /// Resolved binding: each read fetches the property from the stored object again, so the
        /// value follows later changes to that property on that same object.
        /// </summary>
        public class QsBindTarget 
        {
            public readonly object BindObject;
            public readonly PropertyInfo BindProperty;

            public QsBindTarget(object obj, PropertyInfo prop) 
            {
                BindObject = obj;
                BindProperty = prop;
            }

            public int GetIntValue()
            {
                // Convert.ToInt32 turns a null value into 0; a value that cannot be converted, or
                // lies outside the int range, throws here, outside any catch.
                return Convert.ToInt32(BindProperty.GetValue(BindObject, null));
            }
        }

		#region
		public enum EEvaluationMode
		{
			PerSession,
			Instantiate,
		}

        public enum EBindType
        {
            None,
            StaticObject,
            GameData,
            BattleData,
            TradeData
        }

        /// <summary>
        /// Keyed by the full bind text; holds only bindings that resolved.
        /// </summary>
        private Dictionary<string, QsBindTarget> _Cache = new Dictionary<string, QsBindTarget>();
        #endregion
    }
}
