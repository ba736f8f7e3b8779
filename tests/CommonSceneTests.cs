/*
 * Checks what a start does to the data folder: the save tables and status row of a fresh start, a
 * second start that leaves them as they are, volumes saved as numbers under a decimal-comma
 * culture, and missing columns added to older saves. The last test checks the two-colour vertex
 * gradient on text.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CommonSceneTests
{
    [Fact]
    public void FreshStartMakesTheSaveTablesAndTheStatusRow()
    {
        string data;
        using (var game = new Game(null, false))
        {
            data = game.DataPath;
            // sqlite_master lists the tables, sorted by name here so the joined list has a fixed
            // order.
            Assert.Equal("EACCEPT|ECHARA|EITEM|EITEM_HISTORY|EQUEST|ESENARIO|ESTATUS",
                game.Sql("select group_concat(name, '|') from (select name from sqlite_master where type = 'table' order by name)"));
            Assert.Equal("1|1000|1|1|0", game.Sql("select StatusCd, Money, NowFloorNo, MaxFloorNo, StoryNo from ESTATUS"));
        }
        Assert.Contains("OpenTheDoor1_init\ti\t1", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));

        // A second start on the same folder creates no table again and keeps a single status row.
        using (var again = new Game(data, false))
        {
            Assert.DoesNotContain("Insert Table", again.Output());
            Assert.Equal("1", again.Sql("select count(*) from ESTATUS"));
        }

        // A device whose culture writes a decimal comma saves the volumes as numbers all the same.
        var culture = CultureInfo.CurrentCulture;
        // The culture is set for the whole process and restored in finally, so a failure cannot
        // leave it set for the tests that run after this one.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (var game = new Game(null, false))
            {
                Assert.Equal("1|1.0|0.6", game.Sql("select StatusCd, BgmVolume, SeVolume from ESTATUS"));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void StartOverAnOldSaveAddsTheMissingColumnWithZero()
    {
        var data = Game.NewDataPath();
        // An older ESTATUS with every column but IsCleared, holding 5000 money and floor 2.
        Game.Sqlite(Path.Combine(data, "save.db"), "create table ESTATUS (StatusCd INTEGER, Money INTEGER, Apple INTEGER, MaxFloorNo INTEGER, NowFloorNo INTEGER, StoryNo INTEGER, CharaName TEXT, BgmVolume REAL, SeVolume REAL, IsSkipAd INTEGER, KasekiKbn INTEGER, SalesKbn INTEGER, PRIMARY KEY(StatusCd)); insert into ESTATUS values (1, 5000, 2, 3, 2, 1, 'Mia', 1.0, 0.6, 0, 1, 3);");
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "OpenTheDoor1_init\ti\t1\n");

        using (var game = new Game(data, false))
        {
            Assert.Contains("■Insert Column : ESTATUS/IsCleared", game.Output());
            // The old values stay, and the added column is filled with 0.
            Assert.Equal("5000|2|0", game.Sql("select Money, NowFloorNo, IsCleared from ESTATUS"));
        }

        // A save from before floors and names: the added name column stays empty and the first
        // floor is saved all the same.
        data = Game.NewDataPath();
        Game.Sqlite(Path.Combine(data, "save.db"), "create table ESTATUS (StatusCd INTEGER, Money INTEGER, Apple INTEGER, StoryNo INTEGER, BgmVolume REAL, SeVolume REAL, IsSkipAd INTEGER, KasekiKbn INTEGER, SalesKbn INTEGER, IsCleared INTEGER, PRIMARY KEY(StatusCd)); insert into ESTATUS values (1, 5000, 2, 1, 1.0, 0.6, 0, 1, 3, 0);");
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "OpenTheDoor1_init\ti\t1\n");
        using (var game = new Game(data, false))
        {
            // The missing floors come out as 1 and the added CharaName is empty, leaving nothing
            // after the last '|'.
            Assert.Equal("5000|1|1|", game.Sql("select Money, NowFloorNo, MaxFloorNo, CharaName from ESTATUS"));
        }
    }

    [Fact]
    public void TextGradientionColoursEachQuadTopToBottom()
    {
        var go = new GameObject("txt", typeof(RectTransform));
        var text = go.AddComponent<Text>();
        var gradient = go.AddComponent<TextGradiention>();
        gradient.SetTopColor(new Color(1f, 0f, 0f, 1f));
        gradient.SetBottomColor(new Color(0f, 0f, 1f, 1f));

        text.text = "ab";
        Engine.Frame();

        var vertices = text.renderedVertices;
        // Two characters of four vertices each give 8.
        Assert.Equal(8, vertices.Length);
        for (int i = 0; i < vertices.Length; i++)
        {
            // In each quad the first two vertices take the top colour and the last two take the
            // bottom colour.
            Color32 expected = i % 4 < 2 ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 0f, 1f, 1f);
            Assert.Equal(expected.ToString(), vertices[i].color.ToString());
        }
        Object.DestroyImmediate(go);
    }
}
