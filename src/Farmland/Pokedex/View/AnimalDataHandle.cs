/*
 * Config queries for the pokedex views. Each handler reads the full dinosaur base list, keeps only
 * entries with a positive pediaSort, and filters on one value fixed at construction: rarity,
 * gender, tags or genus. The base class returns null, so callers need a subclass that overrides
 * FetchData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Farmland.Data;
using Script.Farmland.Data;

namespace Farmland.Pokedex
{
    /// <summary>
    /// 宠物数据界面的类型
    /// </summary>
    public abstract class AnimalDataHandler : IDataHandler<DinosaurBaseConfigData>
    {
        protected AnimalDataHandler()
        {
        }

        /// <summary>
        /// The base result is null, not an empty list.
        /// </summary>
        public virtual List<DinosaurBaseConfigData> FetchData()
        {
            return null;
        }
    }

    /// <summary>
    /// 稀有度数据处理
    /// </summary>
    public class RarityDataHandle : AnimalDataHandler
    {
        private readonly AnimalRarity _rarity;

        public RarityDataHandle(AnimalRarity rarity = AnimalRarity.Common)
        {
            _rarity = rarity;
        }

        public override List<DinosaurBaseConfigData> FetchData()
        {
            var dataList = DataMgr.Instance.GenericSelectAll<DinosaurBaseConfigData>(DBQueryAction.select_dinobase_list);

            var skinList = new List<DinosaurBaseConfigData>();
            foreach (var dinoBaseCfgData in dataList)
            {
                // Entries with pediaSort zero or below are left out of the pedia by every handler
                // here.
                if (dinoBaseCfgData.pediaSort <= 0)
                    continue;

                // The enum is compared through its int value with the config's rarity.
                if (dinoBaseCfgData.rarity == (int)_rarity)
                {
                    skinList.Add(dinoBaseCfgData);
                }
            }
            return skinList;
        }
    }

    /// <summary>
    /// 雌雄数据处理
    /// </summary>
    public class SexDataHandle : AnimalDataHandler
    {
        private readonly Gender _gender;

        public SexDataHandle(Gender gender = Gender.Male)
        {
            _gender = gender;
        }

        public override List<DinosaurBaseConfigData> FetchData()
        {
            var dataList = DataMgr.Instance.GenericSelectAll<DinosaurBaseConfigData>(DBQueryAction.select_dinobase_list);

            var skinList = new List<DinosaurBaseConfigData>();
            foreach (var dinoBaseCfgData in dataList)
            {
                if (dinoBaseCfgData.gender == (int)_gender && dinoBaseCfgData.pediaSort > 0)
                {
                    skinList.Add(dinoBaseCfgData);
                }
            }
            return skinList;
        }
    }

    /// <summary>
    /// 标签数据处理
    /// </summary>
    public class TagDataHandle : AnimalDataHandler
    {
        /// <summary>
        /// Tags selected in the view, used by the parameterless FetchData.
        /// </summary>
        private readonly ILineWrap[] _active;

        public TagDataHandle(params ILineWrap[] active)
        {
            _active = active;
        }

        public override List<DinosaurBaseConfigData> FetchData()
        {
            return FetchData(_active);
        }

        public List<DinosaurBaseConfigData> FetchData(ILineWrap[] active)
        {
            var dataList = DataMgr.Instance.GenericSelectAll
                <DinosaurBaseConfigData>
                (DBQueryAction.select_dinobase_list);

            var skinList = new List<DinosaurBaseConfigData>();
            foreach (var dinoBaseCfgData in dataList)
            {
                if (dinoBaseCfgData.pediaSort <= 0)
                    continue;

                // Exact match: the tag count must equal the number selected and every selected tag
                // must be present. Example: selected A and B match tags B and A but not A, B and
                // C.
                if (active.Length != dinoBaseCfgData.tag.Count)
                    continue;

                //此标签是否图鉴选中的标签
                if (_comp(dinoBaseCfgData.tag, active))
                {
                    skinList.Add(dinoBaseCfgData);
                }
            }
            return skinList;
        }


        /// <summary>
        /// Unlike FetchData(active) there is no count check, so any entry whose tags include all
        /// selected ones matches; with nothing selected every pedia entry matches.
        /// </summary>
        public List<DinosaurBaseConfigData> FuzzyMatch(params ILineWrap[] active)
        {
            var dataList = DataMgr.Instance.GenericSelectAll<DinosaurBaseConfigData>
                (DBQueryAction.select_dinobase_list);

            var skinList = new List<DinosaurBaseConfigData>();
            foreach (var dinoBaseCfgData in dataList)
            {
                if (dinoBaseCfgData.pediaSort <= 0)
                    continue;

                //此标签是否图鉴选中的标签
                if (_comp(dinoBaseCfgData.tag, active))
                {
                    skinList.Add(dinoBaseCfgData);
                }
            }
            return skinList;
        }

        /// <summary>
        /// True when every selected wrap finds its tag in the list; the order on either side does
        /// not matter.
        /// </summary>
        private static bool _comp(List<int> tags, ILineWrap[] active)
        {
            foreach (var wrap in active)
            {
                //如果此宠物没有选中的标签，则返回不匹配，退出
                var isDiff = true;
                // A wrap that is not a LineWrap gives null, and then the first tag in the list
                // counts as a match; an entry with no tags still fails.
                var lineWrap = wrap as LineWrap;
                foreach (var tag in tags)
                {
                    if (lineWrap != null && (int)lineWrap.Tag != tag)
                    {
                        continue;
                    }

                    isDiff = false;
                    break;
                }
                // One selected tag missing from the entry is enough to reject it.
                if (isDiff)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 种类数据处理
    /// </summary>
    public class VarietyDataHandle : AnimalDataHandler
    {
        /// <summary>
        /// Public, so it can be changed after construction; it is read on each FetchData.
        /// </summary>
        public DinoGenus Genus = DinoGenus.None;

        public VarietyDataHandle(DinoGenus genus = DinoGenus.None)
        {
            Genus = genus;
        }

        public override List<DinosaurBaseConfigData> FetchData()
        {
            var dataList = DataMgr.Instance.GenericSelectAll<
                DinosaurBaseConfigData>(DBQueryAction.select_dinobase_list);

            var skinList = new List<DinosaurBaseConfigData>();
            foreach (var dinoBaseCfgData in dataList)
            {
                // Compared through the enum's int value; the default None selects only entries
                // whose genus equals that value.
                if (dinoBaseCfgData.genus == (int)Genus && dinoBaseCfgData.pediaSort > 0)
                {
                    skinList.Add(dinoBaseCfgData);
                }
            }
            return skinList;
        }
    }
}
