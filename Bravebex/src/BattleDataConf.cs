/*
 * Turns three CSV assets into battle modes, chapters and fields, registers each with ModelHub, and
 * then asks ModelHub to link them. Awake does this once per process: it parses all three files
 * first, adds every mode, then every chapter, then every field, and calls BattleLinkReference only
 * after all are registered. The three static loaders only turn text into lists and touch no shared
 * state, so they can be called on their own. Each loader skips DataLoadHub.NUM_CSV_COMMENTS rows
 * at both ends of the grid. It fills the four base properties from columns 0 to 3 before its
 * type-specific keys.
 */
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using UnityEngine;

public class BattleDataConf : MonoBehaviour 
{
    public DynamicTextAsset m_BattleModeCsv;
    public DynamicTextAsset m_BattleChapterCsv;
    public DynamicTextAsset m_BattleFieldCsv;

    /// <summary>
    /// Shared across all instances and set before loading, so a second component, or another Awake
    /// after a parse error, does nothing.
    /// </summary>
    private static bool Initialized = false;

    void Awake()
    {
        if (Initialized) return;
        Initialized = true;

        List<BattleMode> modes = LoadFromFile_BattleMode(m_BattleModeCsv.text);
        List<BattleChapter> chapters = LoadFromFile_BattleChapter(m_BattleChapterCsv.text);
        List<BattleField> fields = LoadFromFile_BattleField(m_BattleFieldCsv.text);

        foreach (BattleMode elem in modes)
        {
            ModelHub.Ins.AddModel(elem);
        }
        foreach (BattleChapter elem in chapters)
        {
            ModelHub.Ins.AddModel(elem);
        }
        foreach (BattleField elem in fields)
        {
            ModelHub.Ins.AddModel(elem);
        }

        // Runs last so it sees every mode, chapter and field added above. Moving it before the
        // AddModel loops would leave those models unregistered when linking runs.
        ModelHub.Ins.BattleLinkReference();
    }

    public static List<BattleMode> LoadFromFile_BattleMode(string fileContent)
    {
        List<BattleMode> result = new List<BattleMode>();

        string[,] values = CSVReader.SplitCsvGrid(fileContent, false);
        // count is computed once, and GetLength(1) is the row count because the grid is indexed
        // column first. If the constant were 2, a 10-row grid would read rows 2 through 7.
        for (int i = DataLoadHub.NUM_CSV_COMMENTS, count = values.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; i < count; ++i)
        {
            BattleMode mode = new BattleMode();
            mode.Parse(BaseModel.EBaseProperty.ProtoID, values[0, i]);
            mode.Parse(BaseModel.EBaseProperty.Name, values[1, i]);
            mode.Parse(BaseModel.EBaseProperty.Desc, values[2, i]);
            mode.Parse(BaseModel.EBaseProperty.UISpriteName, values[3, i]);
            mode.Parse(BattleMode.EParseKey.DailyCoinLimit, values[4, i]);
            mode.Parse(BattleMode.EParseKey.DailyChestLimit, values[5, i]);
            result.Add(mode);
        }

        return result;
    }

    public static List<BattleChapter> LoadFromFile_BattleChapter(string fileContent)
    {
        List<BattleChapter> result = new List<BattleChapter>();

        string[,] values = CSVReader.SplitCsvGrid(fileContent, false);
        // -2, 表示读取内容的截止范围
        for (int i = DataLoadHub.NUM_CSV_COMMENTS, count = values.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; i < count; ++i)
        {
            BattleChapter chapter = new BattleChapter();
            chapter.Parse(BaseModel.EBaseProperty.ProtoID, values[0, i]);
            chapter.Parse(BaseModel.EBaseProperty.Name, values[1, i]);
            chapter.Parse(BaseModel.EBaseProperty.Desc, values[2, i]);
            chapter.Parse(BaseModel.EBaseProperty.UISpriteName, values[3, i]);
            // Columns 4 to 10 hold the chapter keys, so the grid must be at least 11 columns wide
            // or the indexing throws.
            chapter.Parse(BattleChapter.EParseKey.ModeId, values[4, i]);
            chapter.Parse(BattleChapter.EParseKey.Level, values[5, i]);
            chapter.Parse(BattleChapter.EParseKey.ChancePerDay, values[6, i]);
            chapter.Parse(BattleChapter.EParseKey.CoolDownTime, values[7, i]);
            chapter.Parse(BattleChapter.EParseKey.Chest0, values[8, i]);
            chapter.Parse(BattleChapter.EParseKey.Chest1, values[9, i]);
            chapter.Parse(BattleChapter.EParseKey.Chest2, values[10, i]);
            result.Add(chapter);
        }

        return result;
    }

    public static List<BattleField> LoadFromFile_BattleField(string fileContent)
    {
        List<BattleField> result = new List<BattleField>();

        string[,] values = CSVReader.SplitCsvGrid(fileContent, false);
        for (int i = DataLoadHub.NUM_CSV_COMMENTS, count = values.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; i < count; ++i)
        {
            BattleField field = new BattleField();
            field.Parse(BaseModel.EBaseProperty.ProtoID, values[0, i]);
            field.Parse(BaseModel.EBaseProperty.Name, values[1, i]);
            field.Parse(BaseModel.EBaseProperty.Desc, values[2, i]);
            field.Parse(BaseModel.EBaseProperty.UISpriteName, values[3, i]);
            field.Parse(BattleField.EParseKey.ChapterId, values[4, i]);
            field.Parse(BattleField.EParseKey.ChapterLevel, values[5, i]);
            field.Parse(BattleField.EParseKey.ModeLevel, values[6, i]);
            field.Parse(BattleField.EParseKey.Opened, values[7, i]);
            field.Parse(BattleField.EParseKey.Dependencies, values[8, i]);
            field.Parse(BattleField.EParseKey.EnemyStrength, values[9, i]);
            field.Parse(BattleField.EParseKey.Difficulty, values[10, i]);
            field.Parse(BattleField.EParseKey.Attrib, values[11, i]);
            field.Parse(BattleField.EParseKey.KeyRequired, values[12, i]);
            field.Parse(BattleField.EParseKey.TicketCntInit, values[13, i]);
            field.Parse(BattleField.EParseKey.CanWipeOut, values[14, i]);
            field.Parse(BattleField.EParseKey.Drops, values[15, i]);
            // Column 16 is skipped: Drops comes from column 15 and SpDrops from column 17. The
            // field grid must be at least 20 columns wide.
            field.Parse(BattleField.EParseKey.SpDrops, values[17, i]);
            field.Parse(BattleField.EParseKey.InGameSceneMode, values[18, i]);
            field.Parse(BattleField.EParseKey.InGameLevelID, values[19, i]);
            result.Add(field);
        }

        return result;
    }
}
