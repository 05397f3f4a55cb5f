/*
 * Keeps the player's inventory of game properties in a single dictionary and builds each entry
 * from its ModelHub model. Init fills it with singleton countables, and instanced equipment comes
 * in later through Add, AddInstance or the server sync operations. Every insertion calls
 * OnAddToAsset and every removal calls OnRemoveFromAsset. Knight, pet and endless-prop lists are
 * cached views over the dictionary, rebuilt lazily behind dirty flags. The nested sync classes
 * write server or mock data into Player.Ins.Asset: the countable sync overwrites Number values,
 * and the equip sync replaces every equipment instance. Init has to run first, because the
 * singleton lookups only find entries that Init created.
 */
using System;
using System.Collections.Generic;
using FendaTix;
using System.Linq;
using DataSim;

namespace IxvaZo
{
    /// <summary>
    /// Owns every game property, keyed by (protoId, insId). Singleton models use insId 0, and
    /// instanced ones such as equipment use their own insId.
    /// </summary>
    public class AssetHub
    {
        public const int EndlessRndBagId = 0;
        /// <summary>
        /// Every singleton entry is stored under this insId, and both GetObject(protoId) and the
        /// single-argument CreateGameProperty rely on it.
        /// </summary>
        public const int SingleInsId = 0;

        /// <summary>
        /// Set only at the end of Init, and never cleared again.
        /// </summary>
        private bool _Initialized;
        /// <summary>
        /// The only store of properties. The knight, pet and endless-prop lists below hold
        /// references to objects taken from here.
        /// </summary>
        private Dictionary<long, IGameProperty> _AllGameProperties = new Dictionary<long, IGameProperty>();

        private List<PetData> _PetObjectsCache = new List<PetData>();
        private List<KnightData> _KnightObjectsCache = new List<KnightData>();
        private List<EndlessPropData> _EndlessPropsCache = new List<EndlessPropData>();

        /// <summary>
        /// All three flags start as true, so the first read of each cached list builds it from the
        /// dictionary.
        /// </summary>
        private bool _KnightsCacheDirty = true;
        private bool _PetsCacheDirty = true;
        private bool _EndlessPropsDirty = true;
        public const int BagItemNumMax = 300;

        public bool Initialized
        {
            get
            {
                return _Initialized;
            }
        }

        /// <summary>
        /// The protoId goes in the high 32 bits. For example, protoId 3 and insId 5 give
        /// (3&lt;&lt;32)+5 = 12884901893. A negative insId borrows from the high part.
        /// </summary>
        private long _Key(int protoId, int insId)
        {
            return ((long)protoId << 32) + insId;
        }

        /// <summary>
        /// Drops everything and recreates one entry per singleton model. Instanced items must be
        /// added again afterwards.
        /// </summary>
        public void Init()
        {
            // Clearing the dictionary leaves the cached lists pointing at the old objects, so the
            // flags are raised to force a rebuild on the next read.
            _AllGameProperties.Clear();
            _KnightsCacheDirty = true;
            _PetsCacheDirty = true;
            _EndlessPropsDirty = true;

            var allModel = ModelHub.Ins.GetAllModels();
            foreach (var item in allModel)
            {
                // this does not include instanced data.
                // instanced ones will load/create when in use
                if (item.Singleton)
                {
                    // Goes through the protoId overload, which fetches the model again and checks
                    // Singleton before dispatching on DataType.
                    var goodsAsset = CreateGameProperty(item.ProtoID);
                    if (goodsAsset == null)
                    {
                        Debuger.LogError(string.Format("model({0}) not created successfully", item.ProtoID));
                        continue;
                    }
                    // Dictionary.Add throws on an existing key, so a protoId listed twice among
                    // the singleton models would stop Init here.
                    _AllGameProperties.Add(_Key(goodsAsset.ProtoID, goodsAsset.InsID), goodsAsset);
                    // The hook runs after insertion, so the object can already be looked up while
                    // the hook executes.
                    goodsAsset.OnAddToAsset();
                }
            }
            // Set even when some models logged an error above, so true does not mean that every
            // singleton was created.
            _Initialized = true;
        }

        /// <summary>
        /// Knight and Pet models are fetched again by protoId. The other types are cast from the
        /// given model, and a failed cast returns null.
        /// </summary>
        private IGameProperty CreateGameProperty(BaseModel model, int protoId, int insId)
        {
            // Any DataType without a case here falls through to the final null. Init logs that
            // null, and Add reports it as unhandled.
            switch (model.DataType)
            {
                case QsType.Knight:
                    // Knight and Pet fetch a typed model by protoId instead of casting the given
                    // one, so for these two cases the passed model is used only for its DataType.
                    var knightModel = ModelHub.Ins.GetModel<KnightModel>(protoId);
                    if (knightModel != null)
                    {
                        return new KnightData(knightModel);
                    }
                    break;
                case QsType.Pet:
                    var petModel = ModelHub.Ins.GetModel<PetModel>(protoId);
                    if (petModel != null)
                    {
                        return new PetData(petModel);
                    }
                    break;

                // These six types share MediumData. Coin and Diamond read entries built here.
                case QsType.Currency:
                case QsType.RMB:
                case QsType.SoulStone:
                case QsType.PromoteCer:
                case QsType.EquipSource:
                case QsType.WipeOutCard:
                    var mediModel = model as MediumModel;
                    if (mediModel != null)
                    {
                        return new MediumData(mediModel);
                    }
                    break;
                case QsType.Key:
                    // Key also expects a MediumModel but wraps it in KeyData, which is the type
                    // the Key property asks for.
                    var keyModel = model as MediumModel;
                    if (keyModel != null)
                    {
                        return new KeyData(keyModel);
                    }
                    break;

                case QsType.EquipExpBook:
                    var expbookModel = model as ExpBookModel;
                    if (expbookModel != null)
                    {
                        return new ExpBookData(expbookModel);
                    }
                    break;
                case QsType.Gem:
                    var gemModel = model as GemModel;
                    if (gemModel != null)
                    {
                        return new GemData(gemModel);
                    }
                    break;
                case QsType.Fragment:
                    var fraModel = model as FragmentModel;
                    if (fraModel != null)
                    {
                        return new FragmentData(fraModel);
                    }
                    break;

                case QsType.EndlessProps:
                    var endlessModel = model as EndlessPropModel;
                    if (endlessModel != null)
                    {
                        return new EndlessPropData(endlessModel);
                    }

                    break;

                // Equip is the only case that reads insId. Every other case builds an object
                // without it.
                case QsType.Equip:
                    var equipModel = model as EquipModel;
                    if (equipModel == null)
                    {
                        Debuger.LogError(string.Format("model({0}) is not a equip model", protoId));
                        return null;
                    }
                    // Refuses a duplicate equipment instance because Dictionary.Add would
                    // otherwise throw.
                    var key = _Key(protoId, insId);
                    if (_AllGameProperties.ContainsKey(key))
                    {
                        Debuger.LogError(string.Format("Equip({0}, {1}) already in the bag.", protoId, insId));
                        return null;
                    }
                    // The new instance starts unworn at Level 0. The caller inserts it.
                    return new EquipData(equipModel, insId);
                
            }

            return null;
        }

        private IGameProperty CreateGameProperty(int protoId, int insId)
        {
            // This overload has no null check of its own. Add checks for a missing model before it
            // reaches this point.
            var model = ModelHub.Ins.GetModel<BaseModel>(protoId); 
            return CreateGameProperty(model, protoId, insId);
        }

        private IGameProperty CreateGameProperty(int protoId)
        {
            var model = ModelHub.Ins.GetModel<BaseModel>(protoId); 
            // Throws if protoId has no model.
            if (!model.Singleton)
            {
                Debuger.LogError("Object is instanced, not unique");
                return null;
            }
            return CreateGameProperty(model, protoId, SingleInsId);
        }

        // one shot query
        public bool Exist(int protoId, int param)
        {
            // The meaning of param depends on the model. For a singleton it is a quantity; for an
            // instanced model it is an insId.
            var model = ModelHub.Ins.GetModel<BaseModel>(protoId);
            if (model.Singleton)
            {
                // Example: a countable with Number 50 and param 30 gives true, and param 60 gives
                // false. A singleton that is not ICountable falls through to false.
                var icountable = this.GetObject<ICountable>(protoId);
                if (icountable != null)
                {
                    return icountable.Number >= param;
                }
            }
            else
            {
                // The instanced branch only tests whether that (protoId, insId) key exists.
                var asset = this.GetObject<IGameProperty>(protoId, param);
                return (asset != null);
            }
            return false;
        }

        // one shot command
        public bool Add(int protoId, int param, string approach = "")
        {
            // As in Exist, param is an amount for singletons and an insId for instanced models.
            var model = ModelHub.Ins.GetModel<BaseModel>(protoId);
            if (model == null)
            {
                Debuger.LogError(string.Format("Model({0}) not found in ModelHub", protoId));
                return false;
            }
            if (model.Singleton)
            {
                ICountable asset = this.GetObject<ICountable>(protoId);
                if (asset != null)
                {
                    // Number需要修改. 会属性变动(非Equip)
                    int number = asset.Number + param;
                    // Example: Number 90, NumberMax 99 and param 20 give 110, which is stored as
                    // 99.
                    if (number > asset.NumberMax)
                    {
                        Debuger.Log(string.Format("Model {0} Number({1}) exceed NumberMax({2}), Clamped.", protoId, number, asset.NumberMax));
                        // Overflow is clamped rather than rejected, so this branch still returns
                        // true.
                        number = asset.NumberMax;
                    }
                    asset.Number = number;

                    // Changes to protoId 10002, the Diamond entry, are reported to the tracker
                    // along with the reason string and the new total.
                    if (protoId == 10002 && param != 0)
                    {
                        if (approach.Length == 0)
                        {
                            Debuger.LogWarning("Approach of the diamond increase is empty !");
                        }

                        // The tracker receives the requested param together with the stored total
                        // after clamping.
                        ChannelSDKManage.Tracker.TrackDiamondUpdate(approach, "1", param, number);
                    }
					return true;
                }
                else
                {
                    Debuger.LogError(string.Format("Singleton Model({0}) is either not ICountable.", protoId));
                    return false;
                }
            }
            else
            {
                // Equip creation itself refuses a key that is already present, so for equipment
                // the Add below only runs on a new insId.
                var inst = CreateGameProperty(protoId, param);
                if (inst == null)
                {
                    Debuger.LogError(string.Format("instanced model {0} does not handled", protoId));
                    return false;
                }
                else
                {
                    // Throws if this (protoId, insId) is already present.
                    _AllGameProperties.Add(_Key(protoId, param), inst);
                    inst.OnAddToAsset();
                    return true;
                }
            }
        }

        /// <summary>
        /// Adds an already-built instance. A key that is already present throws on Dictionary.Add.
        /// </summary>
        public void AddInstance(IGameProperty p)
        {
            IGameProperty item = p;
            if (item == null)
            {
                Debuger.LogError(string.Format("Try to add a non instance obj({0}) to instance set", p.ProtoID)); 
                return;
            }
            // The key is taken from the object's own ProtoID and InsID, so the caller must set
            // InsID before adding.
            _AllGameProperties.Add(_Key(p.ProtoID, item.InsID), p);
            p.OnAddToAsset();
        }

        // for tasks.
        public bool Del(int protoId, int param, string approach = "")
        {
            // Mirrors Add. For singletons param is subtracted; for instanced models it names the
            // insId to remove.
            var model = ModelHub.Ins.GetModel<BaseModel>(protoId);
            if (model.Singleton)
            {
                ICountable asset = this.GetObject<ICountable>(protoId);
                if (asset != null)
                {
                    // Number需要修改, 会属性变动(非Equip)
                    int number = asset.Number - param;
                    if (number < 0)
                    {
                        Debuger.LogError(string.Format("Model {0} Number({1}) less than 0.", protoId, number));
                        return false;
                    }
                    asset.Number = number;

                    if (protoId == 10002 && param != 0)
                    {
                        if (approach.Length == 0)
                        {
                            Debuger.LogWarning("Approach of the diamond decrease is empty !");
                        }

                        // Decreases are reported with a negated amount, so the tracker sees -param
                        // along with the new total.
                        ChannelSDKManage.Tracker.TrackDiamondUpdate(approach, "1", -param, number);
                    }
                }
            }
            else
            {
                // param is used as the insId here.
                var insKey = _Key(protoId, param);
                if (!_AllGameProperties.ContainsKey(insKey))
                {
                    Debuger.LogError(string.Format("Instance({0}, {1}) does not exit in the bag.", protoId, param));
                    return false;
                }
                // The hook runs while the entry is still in the dictionary, and only then is it
                // removed.
                _AllGameProperties[insKey].OnRemoveFromAsset();
                _AllGameProperties.Remove(insKey);
            }

            return true;
        }

        /// <summary>
        /// Every property of the given type gets OnRemoveFromAsset and is then removed.
        /// EquipSyncData uses this to clear equipment before reloading it.
        /// </summary>
        public void RemoveObjects(QsType type)
        {
            // ToList snapshots the matches so the dictionary can be changed inside the loop.
            foreach (var item in _AllGameProperties
                .Where(p => p.Value.DataType == type).ToList())
            {
                _AllGameProperties[item.Key].OnRemoveFromAsset();
                _AllGameProperties.Remove(item.Key);
            }
        }

        /// <summary>
        /// Only finds the insId-0 entry, so it is meant for singleton models.
        /// </summary>
        public T GetObject<T>(int protoId) where T : class
        {
            // A missing key and an entry of the wrong type both give null, so callers cannot tell
            // the two apart.
            IGameProperty objAsset = null;
            _AllGameProperties.TryGetValue(_Key(protoId, SingleInsId), out objAsset);
            return (objAsset as T);
        }

        public T GetObject<T>(int protoId, int insId) where T : class
        {
            IGameProperty objAsset = null;
            _AllGameProperties.TryGetValue(_Key(protoId, insId), out objAsset);
            return (objAsset as T);
        }

        /// <summary>
        /// Returns a new list, so callers may change it freely.
        /// </summary>
        public IEnumerable<T> GetObjects<T>() where T : class
        {
            // Filters by runtime type, so an interface such as ICountable collects entries across
            // several DataTypes. The order follows the dictionary's enumeration.
            List<T> res = new List<T>();
            foreach (var item in _AllGameProperties.Values)
            {
                var tgt = (item as T);
                if (tgt != null)
                {
                    res.Add(tgt);
                }
            }
            return res;
        }

        public List<IGameProperty> GetObjects(QsType dataType)
        {
            List<IGameProperty> res = new List<IGameProperty>();
            foreach (var item in _AllGameProperties.Values)
            {
                // Matches the declared DataType instead of the runtime type, unlike the generic
                // overload.
                if (item.DataType.Equals(dataType))
                {
                    res.Add(item);
                }
            }
            return res;
        }

        public List<IGameProperty> GetAllObjects()
        {
            // A snapshot copy: callers such as the mock sync can add or remove entries while they
            // walk it.
            List<IGameProperty> res = new List<IGameProperty>();
            foreach (var item in _AllGameProperties.Values)
            {
                res.Add(item);
            }
            return res;
        }

        /// <summary>
        /// Countable singletons return Number. Any other protoId returns how many instances it has.
        /// </summary>
        public int Count(int protoId)
        {
            var countableObject = this.GetObject<ICountable>(protoId);
            if (countableObject != null)
            {
                return countableObject.Number;
            }
            else
            {
                int res = 0;
                // Example: three equipment instances share protoId P, so Count(P) scans every
                // entry and returns 3.
                foreach (var item in _AllGameProperties.Values)
                {
                    if (item.ProtoID == protoId)
                    {
                        res++;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Rebuilds only when the dirty flag is set. The flag is set only in Init, so items added
        /// later do not appear until the next Init.
        /// </summary>
        private void RebuildKnightsCache()
        {
            if (_KnightsCacheDirty)
            {
                // Cleared and refilled in place, so a list reference obtained earlier from Knights
                // sees the new contents.
                _KnightObjectsCache.Clear();
                foreach (var item in _AllGameProperties.Values)
                {
                    if (item.DataType == QsType.Knight)
                    {
                        // Entries whose DataType is Knight are built as KnightData by
                        // CreateGameProperty, so this cast matches them.
                        _KnightObjectsCache.Add(item as KnightData);
                    }
                }
                _KnightsCacheDirty = false;
            }
        }

        /// <summary>
        /// Returns the cached list itself rather than a copy, so changes made by a caller go
        /// straight into the cache.
        /// </summary>
        public List<KnightData> Knights
        {
            get
            {
                RebuildKnightsCache();
                return _KnightObjectsCache;
            }
        }

        public KnightData ActiveKnight
        {
            get
            {
                // Throws if ActiveKnightIndex is outside the Knights list.
                return Knights[ActiveKnightIndex];
            }
        }

        /// <summary>
        /// Not checked against the Knights list when set. ActiveKnight indexes with it directly.
        /// </summary>
        public int ActiveKnightIndex { get; set; }

        /// <summary>
        /// Counts the knights whose Enabled flag is set. The list comes from the cache and is
        /// rebuilt if dirty.
        /// </summary>
        public int KnightEnabled
        {
            get
            {
                int cnt = 0;
                foreach (var kn in Knights)
                {
                    if (kn.Enabled)
                    {
                        cnt++;
                    }
                }
                return cnt;
            }
        }

        /// <summary>
        /// A knight counts only if it is both enabled and at max level, so this value never exceeds
        /// KnightEnabled.
        /// </summary>
        public int KnightMaxLevel
        {
            get
            {
                int cnt = 0;
                foreach (var kn in Knights)
                {
                    if (kn.Enabled && kn.IsMaxLevel)
                    {
                        cnt++;
                    }
                }
                return cnt;
            }
        }

        private void RebuildPetsCache()
        {
            if (_PetsCacheDirty)
            {
                // Works like the knight cache: it refills the same list object and is rebuilt only
                // after Init sets the flag.
                _PetObjectsCache.Clear();
                foreach (var item in _AllGameProperties.Values)
                {
                    if (item.DataType == QsType.Pet)
                    {
                        _PetObjectsCache.Add(item as PetData);
                    }
                }
                _PetsCacheDirty = false;
            }
        }

        /// <summary>
        /// Like Knights, this returns the shared cached list.
        /// </summary>
        public List<PetData> Pets
        {
            get
            {
                RebuildPetsCache();
                return _PetObjectsCache;
            }
        }

        public PetData ActivePet
        {
            get
            {
                // -1 means there is no active pet.
                return ActivePetIndex == -1 ? null : Pets[ActivePetIndex];
            }
        }

        /// <summary>
        /// An int property defaults to 0, so until it is set to -1, ActivePet returns Pets[0].
        /// </summary>
        public int ActivePetIndex { get; set; }

        public int PetEnabled
        {
            get
            {
                int cnt = 0;
                foreach (var pet in Pets)
                {
                    if (pet.Enabled)
                    {
                        cnt++;
                    }
                }
                return cnt;
            }
        }

        /// <summary>
        /// Counts only enabled pets at max level, so the result is at most PetEnabled.
        /// </summary>
        public int PetMaxLevel
        {
            get
            {
                int cnt = 0;
                foreach (var pet in Pets)
                {
                    if (pet.Enabled && pet.IsMaxLevel)
                    {
                        cnt++;
                    }
                }
                return cnt;
            }
        }


        /// <summary>
        /// Returns the single endless prop in this bag with Number &gt; 0, or null if there is
        /// none. If several match, it keeps the first and logs the others.
        /// </summary>
        public EndlessPropData GetEndlessPropByBagIndex(int BagIndex)
        {
            // The endless-prop list is built lazily here in the same way as the knight and pet
            // caches.
            if (_EndlessPropsDirty)
            {
                _EndlessPropsCache.Clear();
                foreach (var item in _AllGameProperties.Values)
                {
                    if (item.DataType == QsType.EndlessProps)
                    {
                        _EndlessPropsCache.Add(item as EndlessPropData);
                    }
                }
                _EndlessPropsDirty = false;
            }

            EndlessPropData ret = null;
            foreach (var item in _EndlessPropsCache)
            {
                // Example: two props with BagIndex 1, one with Number 0 and one with Number 2.
                // Only the second qualifies, so it is returned and nothing is logged.
                if (item.BagIndex == BagIndex && item.Number > 0)
                {
                    if (ret == null)
                    {
                        ret = item;
                    }
                    else
                    {
                        Debuger.LogError("there are more than one prop in the same bag.");
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads through Player.Ins.Asset rather than this instance, so it always refers to the
        /// player's hub.
        /// </summary>
        public MediumData Coin
        {
            get
            {
                return Player.Ins.Asset.GetObject<MediumData>(10001);
            }
        }

        public MediumData Diamond
        {
            get
            {
                return Player.Ins.Asset.GetObject<MediumData>(10002);
            }
        }

        /// <summary>
        /// Like Coin and Diamond, this looks up a fixed protoId on the player's hub and casts the
        /// entry, giving null if the type does not match.
        /// </summary>
        public KeyData Key
        {
            get
            {
                return Player.Ins.Asset.GetObject<KeyData>(10004);
            }
        }

        /// <summary>
        /// Counts bag slots: each equipment instance is one slot, and each listed countable type
        /// takes one slot only while its Number is above zero.
        /// </summary>
        public int GetBagItemCount()
        {
            int cnt = 0;

            // Example: two equipment instances, a Gem with Number 5 and a Fragment with Number 0
            // give 3. Types not listed, such as currencies, never count.
            foreach (var item in _AllGameProperties.Values)
            {
                if (item.DataType == QsType.Equip)
                {
                    cnt++;
                }
                else if (item.DataType == QsType.Gem
                         || item.DataType == QsType.SoulStone
                         || item.DataType == QsType.Fragment
                         || item.DataType == QsType.PromoteCer
                         || item.DataType == QsType.EquipExpBook
                         || item.DataType == QsType.WipeOutCard)
                {
                    var countable = item as ICountable;
                    if (countable != null && countable.Number > 0)
                    {
                        cnt++;
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Returns an error naming the first source the player lacks, or a default QsError when all
        /// sources are enough.
        /// </summary>
        public QsError PredictCombinationRes(int targetId)
        {
            // Uses the player's hub rather than this instance to check the sources.
            var compTarget = ModelHub.Ins.GetModel<ICompTargetModel>(targetId);
            foreach (var item in compTarget.CompSources)
            {
                // Each source goes through Exist with SrcCount as its param, so the
                // singleton-versus-instanced meaning of that param applies here.
                if (!Player.Ins.Asset.Exist(item.SrcProtoID, item.SrcCount))
                {
                    return new QsError(ECode.NOT_ENOUGH, item.SrcProtoID, 1);
                }
            }
            return new QsError();
        }

        /// <summary>
        /// Pulls countable prop numbers from the server response, or from MockServer in mock mode.
        /// The checkData flag passed to the base is read back as _CheckData.
        /// </summary>
        public class CountablePropSyncData : QsSyncOperation
        {
            public CountablePropSyncData(bool checkData)
                : base(checkData)
            {
                _ModID = 107;
                _ReqID = 15001;
                _RspID = 45001;
             }

            protected override void ProcessResponse(RspPack pack)
            {
                // The base handler runs first. The pack is then cast to the prop-sync response
                // type, and a pack of any other type makes the cast throw.
                base.ProcessResponse(pack);
                // The payload is the full set of countable props. Every id in it must already
                // exist as a countable in the asset hub, or the loop hits null.
                var res = (RspPropPack.RspPropSyncData)pack;
                if (this._CheckData)
                {
                    // In check mode, local numbers are compared against the server before being
                    // overwritten.
                    foreach (var item in res.allProps)
                    {
                        var icountable = Player.Ins.Asset.GetObject<ICountable>(item.id);
                        AssertEqual(icountable.Number, item.num);
                    }
                }
                // The overwrite runs in both modes. Each id is looked up as a singleton, so only
                // insId-0 entries can be updated.
                foreach (var item in res.allProps)
                {
                    var icountable = Player.Ins.Asset.GetObject<ICountable>(item.id);
                    icountable.Number = item.num;
                   
                }
            }

            /// <summary>
            /// Walks a snapshot from GetAllObjects and sets numbers in place without adding or
            /// removing entries.
            /// </summary>
            protected override void MockResponse()
            {
                base.MockResponse();
                foreach (var item in Player.Ins.Asset.GetAllObjects())
                {
                    // Knights, pets, currencies and keys are left out of the mock prop sync.
                    if (item.DataType == QsType.Knight 
                        || item.DataType == QsType.Pet 
                        || item.DataType == QsType.Currency 
                        || item.DataType == QsType.Key)
                    {
                        continue;
                    }
                    // Entries that are not ICountable, equipment for example, are skipped here.
                    var icount = item as ICountable;
                    if (icount != null)
                    {
                        // Each remaining countable takes the mock server's number for its protoId,
                        // replacing the local value.
                        icount.Number = MockServer.Ins.GetPropNumber(item.ProtoID);   
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the whole equipment set from the server response, or from the MockServer list
        /// in mock mode.
        /// </summary>
        public class EquipSyncData : QsSyncOperation
        {
            public EquipSyncData(bool checkData)
                : base(checkData)
            {
                _ModID = 107;
                _ReqID = 15003;
                _RspID = 45003;

            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                var res = (RspPropPack.RspEquipSyncData)pack;
                if (_CheckData)
                {
                    foreach (var item in res.allEquips)
                    {
                        // The response's guid is used as the protoId, paired with insId, to find
                        // the existing instance.
                        var iequip = Player.Ins.Asset.GetObject<IEquipData>(item.guid, item.insId);
                        // The check compares against the zero-based local level, so the server
                        // value is shifted the same way as in the load below.
                        AssertEqual(iequip.Level, item.level - 1);
                    }
                }

                // Replaces all equipment with the server list. Each removal fires
                // OnRemoveFromAsset, and each add fires OnAddToAsset.
                Player.Ins.Asset.RemoveObjects(QsType.Equip);
                foreach (var item in res.allEquips)
                {
                    // Equipment whose model is missing is logged and skipped, so it is not
                    // re-added after the removal above.
                    var model = ModelHub.Ins.GetModel<EquipModel>(item.guid); 
                    if (model == null)
                    {
                        Debuger.LogError(string.Format("equip model({0} is not found in ModelHub", item.guid));
                        continue;
                    }

                    var equip = new EquipData(model, item.insId);
                    // The worn state comes from the server. Equipment built through Add starts as
                    // NotWearByConst instead.
                    equip.WearBy = item.wearBy;
                    // The server level is one-based and the local level is zero-based. For
                    // example, server level 1 becomes Level 0.
                    equip.Level = item.level - 1;
                    equip.Exp = item.exp;
                    // AddInstance fires OnAddToAsset, which in EquipData increments the equipment
                    // statistics.
                    Player.Ins.Asset.AddInstance(equip); 
                }
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                
                // The mock list is fetched before the removal, and its entries are rebuilt as new
                // EquipData objects.
                var allEquips = MockServer.Ins.GetEquipList();
                Player.Ins.Asset.RemoveObjects(QsType.Equip);
                foreach (var item in allEquips)
                {
                    var model = ModelHub.Ins.GetModel<EquipModel>(item.ProtoId);
                    if (model == null)
                    {
                        Debuger.LogError(string.Format("equip model({0} is not found in ModelHub", item.ProtoId));
                        continue;
                    }
                    // Only Level is copied from the mock list, so WearBy stays NotWearByConst and
                    // Exp stays 0.
                    var equip = new EquipData(model, item.InsId);
                    // The mock list's Level is used as is, with no one-based adjustment.
                    equip.Level = item.Level;
                    Player.Ins.Asset.AddInstance(equip);
                }
            }
        }
    }

    /// <summary>
    /// A countable endless prop. Number is its only state of its own, and every other value is read
    /// from the model.
    /// </summary>
    public class EndlessPropData : GameProperty, ICountable, IEndlessPropData
    {
        private EndlessPropModel Model;

        public EndlessPropData(EndlessPropModel model)
        {
            this.Model = model;
        }
        public override IBaseModel Prototype
        {
            get { return Model; }
        }

        public int NumberMax
        {
            get
            {
                return Model.NumberMax;
            }
        }

        public int Number { get; set; }

        public int InGamePrefabId
        {
            get
            {
                return Model.InGamePrefabId;
            }
        }

        /// <summary>
        /// The bag slot that GetEndlessPropByBagIndex matches on. It comes from the model, not from
        /// the instance.
        /// </summary>
        public int BagIndex
        {
            get
            {
                return Model.BagIndex;
            }
        }

        public PropBuffItem InGameBuff
        {
            get
            {
                return Model.InGameBuff;
            }
        }
    }

    /// <summary>
    /// An equipment instance keyed by its own InsID. Level, Exp and WearBy are held here, and
    /// costs, stats and modifiers are looked up from the model at the current Level.
    /// </summary>
    public class EquipData : GameProperty, IRecyclable, ISellable, IModifierProvider, IEquipData
    {
        /// <summary>
        /// WearBy holds this value while the equipment is not worn.
        /// </summary>
        public const int NotWearByConst = -1;
        private EquipModel Model;
        /// <summary>
        /// The constructor sets the defaults: unworn, Level 0, and Exp left at the int default 0.
        /// </summary>
        public EquipData(EquipModel model, int insId)
        {
            this.Model = model;
            this.InsID = insId;
            this.WearBy = NotWearByConst;
            this.Level = 0;
        }
        public override IBaseModel Prototype
        {
            get { return Model; }
        }

        /// <summary>
        /// Settable so that the constructor can store the insId that AssetHub uses in the
        /// dictionary key.
        /// </summary>
        public override int InsID { get; set; }

        public int WearBy { get; set; }

        public int Level { get; set; }

        public int Exp { get; set; }

        /// <summary>
        /// Any WearBy value other than -1 counts as worn. The owner id itself is not checked.
        /// </summary>
        public bool IsWore
        {
            get
            {
                return (WearBy != NotWearByConst);
            }
        }

        public int Quality
        {
            get
            {
                return Model.Quality;
            }
        }

        public int EquipSlotId
        {
            get
            {
                return Model.EquipSlotId;
            }
        }

        public int LevelMax
        {
            get { return Model.LevelMax; }
        }

        /// <summary>
        /// Example: with LevelMax 10, the top level is Level 9.
        /// </summary>
        public bool IsMaxLevel
        {
            // Level is zero-based, so the top level is LevelMax-1.
            get { return Level == LevelMax - 1; }
        }

        /// <summary>
        /// The cost is for leaving the current Level, so it changes as soon as Level is updated.
        /// </summary>
        public int LvUpExpCost
        {
            get
            {
                return Model.GetLvUpExp(Level);
            }
        }

        public int LvUpCoinCost
        {
            get
            {
                return Model.GetLvUpCoin(Level);
            }
        }

        public int GetEffectCnt()
        {
            return Model.EffectCnt;
        }

        public string GetEffectName(int index)
        {
            return Model.GetEffectName(index);
        }

        public string GetEffectValue(int index)
        {
            return Model.GetEffectValue(Level, index);
        }

        public CompSource[] CompSourceIds
        {
            get { return Model.CompSources; }
        }

        /// <summary>
        /// Depends on both Level and the Exp accumulated at that level.
        /// </summary>
        public int RecycleExp
        {
            get { return Model.GetRecycleExp(Level, Exp); }
        }

        /// <summary>
        /// The sell price is the coin side of recycling, taken at the current Level.
        /// </summary>
        public int SellPrice
        {
            get { return Model.GetRecycleCoin(Level); }
        }


        /// <summary>
        /// Only modifier ids 1, 2, 4 and 7 are supplied, and a gain of zero gives null.
        /// </summary>
        public IModifier GetModifier(int modId)
        {
            // Any other modId reaches the final null.
            switch (modId)
            {
                case 1:
                    {
                        // Both float modifiers are additive only: MulGain is fixed at 0.
                        float damGain = this.Model.GetDamage(this.Level);
                        if (damGain != 0.0f)
                        {
                            return new QsFloatMod(1, this.Model.ProtoID)
                                    {

                                        AddGain = damGain,
                                        MulGain = 0,
                                    };

                        }
                    }
                    break;
                case 2:
                    {
                        float healthGain = this.Model.GetHealth(this.Level);
                        if (healthGain != 0.0f)
                        {
                            return new QsFloatMod(2, this.Model.ProtoID)
                                    {

                                        AddGain = healthGain,
                                        MulGain = 0,
                                    };

                        }
                    }
                    break;
                case 4:
                    {
                        var param = this.Model.GetCriAtk(this.Level);
                        // A critical-attack modifier is returned when either gain is nonzero. Only
                        // when both are zero does it give null.
                        if (param.DamGain != 0.0f || param.ProbGain != 0.0f)
                        {
                            return new QsCriAtkMod(modId, this.Model.ProtoID)
                                    {
                                        ProbGain = param.ProbGain,
                                        DamGain = param.DamGain,
                                    };
                        }
                    }
                    break;
                case 7:
                    {
                        // The rage modifier carries only GrowRatio from the model at the current
                        // Level.
                        var param = this.Model.GetRageRatio(this.Level);
                        if (param != 0.0f)
                        {
                            return new QsRageMod(modId, this.Model.ProtoID)
                                        {
                                            GrowRatio = param,                                       
                                        };
                        }
                    }
                    break;
               
            }
            return null;
        }

        public override void OnAddToAsset()
        {
            base.OnAddToAsset();
            // Every add, including the re-adds during an equipment sync, increments the
            // accumulated history count.
            Statistics.Ins.IncEquipHisAccCnt(this.EquipSlotId, this.ColorGrade, 1);
        }
    }

    /// <summary>
    /// A countable experience book. Its recycle experience is a model constant and does not depend
    /// on Number.
    /// </summary>
    public class ExpBookData : GameProperty, ICountable, IRecyclable
    {
        private ExpBookModel Model;
        public ExpBookData(ExpBookModel model)
        {
            this.Model = model;
        }
        public override IBaseModel Prototype
        {
            get { return Model; }
        }

        public int NumberMax
        {
            get
            {
                return Model.NumberMax;
            }
        }

        public int Number { get; set; }


        public int RecycleExp
        {
            get { return Model.ConstRecycleExp; }
        }
    }

    /// <summary>
    /// A countable fragment. It uses the model's CompTargetId to find the recipe it feeds.
    /// </summary>
    public class FragmentData : GameProperty, ICountable
    {
        private FragmentModel Model;
        public FragmentData(FragmentModel model)
        {
            this.Model = model;
        }

        public override IBaseModel Prototype
        {
            get { return Model; }
        }

        public int NumberMax
        {
            get
            {
                return Model.NumberMax;
            }
        }

        public int Number { get; set; }



        /// <summary>
        /// True when this fragment's Number covers its own entry in the target's recipe. The other
        /// sources are not checked.
        /// </summary>
        public bool EnoughForComposition()
        {
            var itrgt = ModelHub.Ins.GetModel<ICompTargetModel>(this.Model.CompTargetId);
            if (itrgt == null)
            {
                Debuger.LogError(string.Format("ComSource/Target ref not right, Source: {0}, Target: {1}", this.Model.ProtoID, this.Model.CompTargetId));
                return false;
            }
            // Example: if the target's recipe needs 30 of this fragment, Number 30 gives true and
            // Number 29 gives false. Only the first entry for this ProtoID is checked.
            for (int i = 0; i < itrgt.CompSources.Length; i++)
            {
                if (itrgt.CompSources[i].SrcProtoID == this.ProtoID)
                {
                    if (this.Number >= itrgt.CompSources[i].SrcCount)
                    {
                        return true;
                    }
                    return false;
                }
            }

            // A target whose recipe does not list this fragment also gives false.
            return false;
        }
    }
}
