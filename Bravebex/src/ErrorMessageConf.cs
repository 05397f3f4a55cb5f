/*
 * Reads an error-message CSV into QsError.MsgList, one entry per data row built from three numeric
 * codes and a hint text. It then sorts the list so the highest MatchWeight comes first.
 */
using UnityEngine;
using IxvaZo;

public class ErrorMessageConf : MonoBehaviour
{
    public DynamicTextAsset m_ErrorMsgText;//message reasult text

    private static bool s_Initialized = false;

    // Use this for initialization
    void Awake()
    {
        if (s_Initialized) return;

        string[,] gridRes = CSVReader.SplitCsvGrid(m_ErrorMsgText.text, false);

        // The grid is indexed [column, row], so dimension 1 is the row count. The loop skips the
        // first two rows and the last two, so 10 rows gives rows 2 to 7.
        int rowCount = gridRes.GetLength(1);

        for (int i = 2; i < rowCount - 2; i++)
        {
            int respId = (ParseErrorCode(gridRes[0, i]));
            int operId = (ParseErrorCode(gridRes[1, i]));
            int modId = (ParseErrorCode(gridRes[2, i]));

            QsError id = new QsError(modId, respId, operId);

            string hintText = gridRes[3, i];

            QsError.MsgList.Add(new QsError.ErrMsg(id, hintText));
        }

        QsError.MsgList.Sort(
            (x, y) => 
            {
                return -x.MatchWeight.CompareTo(y.MatchWeight); 
            });

        s_Initialized = true;
    }

    /// <summary>
    /// A "%" cell becomes -1. Any other text must parse as an int, or int.Parse throws.
    /// </summary>
    private int ParseErrorCode(string text)
    {
        if (text.Equals("%"))
        {
            return -1;
        }
        else
        {
            return int.Parse(text);
        }
    }
}
