/*
 * Holds one shared map from ID to Concept. ReadDataFromFile fills it from CSV text and GetConcept
 * queries it.
 */
using System.Collections.Generic;

namespace IxvaZo
{
    public sealed class Concepts
    {
        private Dictionary<int, Concept> m_Map = new Dictionary<int, Concept>(); //数据词典

        //只允许本类创建实例
        private Concepts() { }

        private static readonly Concepts instance = new Concepts();

        //单例方法
        public static Concepts Ins
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 获取Concept，使用QsID作为Key;
        /// 当提供的QsID在Map之中找不到匹配项时返回null;
        /// </summary>
        public Concept GetConcept(int qsid)
        {
            Concept concept = null;
            
            m_Map.TryGetValue(qsid, out concept);

            return concept;
        }

        public void ReadDataFromFile(string fileContent)
        {
            string[,] gridRes = CSVReader.SplitCsvGrid(fileContent, false);

            // Rows 0 and 1 and the last two rows are skipped. The columns are id, type, name,
            // description and sprite name, and only name and description are trimmed.
            for (int i = 2, rowCount = gridRes.GetLength(1) - 2; i < rowCount; i++)
            {
                int id = int.Parse(gridRes[0, i]);

                Concept newItem = new Concept(id);
                // The type cell must name a QsType member exactly, or Enum.Parse throws.
                newItem.DataType = (QsType)System.Enum.Parse(typeof(QsType), gridRes[1, i]);
                newItem.Name = gridRes[2, i].Trim();
                newItem.Desc = gridRes[3, i].Trim();
                newItem.UISpriteName = gridRes[4, i];

                // A repeated ID makes Add throw, so loading the same content twice fails;
                // ConceptsConf's static flag limits it to one load.
                m_Map.Add(newItem.QsID, newItem);
            }
        }
    }
}
