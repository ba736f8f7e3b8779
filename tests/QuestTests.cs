/*
 * Tests the quest window opened from the old man's house: how quests are listed, how progress is
 * shown, reporting cleared quests for their prizes, and the follow-up quests that reporting
 * reveals. Saves insert held items, finished quests and item history rows, and the checks read
 * money, items, apples, slot bits and finished quests back from the tables.
 */
using Xunit;

public class QuestTests
{
    [Fact]
    public void ReportingClearQuestsGivesPrizesAndShowsTheFollowUp()
    {
        // Four jelly items are held, quest 2 is already finished, and slot 1 is open.
        var save = Game.Chara(1, 0) + Game.Item(1, 1) + Game.Item(1, 2) + Game.Item(1, 3) + Game.Item(1, 4)
            + "insert into EQUEST values (2); insert into EITEM_HISTORY values (1), (2), (3), (4), (1001); update ESTATUS set KasekiKbn = 1;";
        using (var game = Game.AtHome(save, Game.AllHelpSeen))
        {
            var window = game.Tap("OnVanJiiButton_Clicked");
            Assert.Contains("txtDetail_Title: №101. 1Fのドアをひらけ", window);
            Assert.Contains("txtName: ゼリー集め", window);
            Assert.Contains("txtName: ものしり", window);
            Assert.DoesNotContain("お金持ちへの道", window);
            // Report stays disabled until a quest is selected.
            Assert.False((bool)game.Get("HomeManager#1.objQuestControls.btnReport.interactable"));

            var detail = game.Tap("HomeQuestObject#2.Select");
            // Holding 4 jellies against 3 needed shows the count in cyan.
            Assert.Contains("txtDetail_Naiyo: スライムゼリーを3コあつめる\\n依頼人：町のコック\u3000達成率：<color=cyan>4</color>/3", detail);
            Assert.Contains("txtDetail_Prize: 報酬：500オル", detail);
            var reported = game.Tap("OnQuest_ReportButton_Clicked");
            Assert.Contains("txtNaiyo: 500オル\\nをもらいました。", reported);
            Assert.Contains("txtName: お金持ちへの道", reported);
            // Reporting pays 500, taking money from 1000 to 1500. It spends 3 of the 4 jellies,
            // leaving 1, and records the quest as finished.
            Assert.Equal("1500|1|1", game.Sql("select Money, (select count(*) from EITEM where ItemCd = 1), (select count(*) from EQUEST where QuestCd = 1) from ESTATUS"));

            game.Tap("OnConfirm_ButtonOk_Clicked");
            Assert.Contains("txtDetail_Prize: 報酬：歌石の装備スロット２を解放", game.Tap("HomeQuestObject#3.Select"));
            game.Tap("OnQuest_ReportButton_Clicked");
            // The slot prize adds slot 2 to slot 1, so KasekiKbn goes from 1 to 3.
            Assert.Equal("3|1", game.Sql("select KasekiKbn, (select count(*) from EQUEST where QuestCd = 4) from ESTATUS"));
        }

        // With K_QUEST_1 set to 1, the apple quest can be reported, and it pays 3 apples.
        using (var game = Game.AtHome(Game.Chara(1, 0), Game.AllHelpSeen, "K_QUEST_1\ti\t1"))
        {
            Assert.Contains("txtDetail_Prize: 報酬：魔法のリンゴ 3コ", game.Tap("OnVanJiiButton_Clicked", "HomeQuestObject#3.Select"));
            game.Tap("OnQuest_ReportButton_Clicked");
            Assert.Equal("3|1", game.Sql("select Apple, (select count(*) from EQUEST where QuestCd = 2) from ESTATUS"));
        }
    }

    [Fact]
    public void AQuestNotYetClearShowsItsProgressAndCannotBeReported()
    {
        using (var game = Game.AtHome(Game.Chara(1, 0) + Game.Item(1, 1), Game.AllHelpSeen))
        {
            game.Tap("OnVanJiiButton_Clicked");
            var detail = game.Tap("HomeQuestObject#2.Select");
            // One jelly out of 3 needed leaves the quest uncleared, so the report button refuses a
            // press.
            Assert.Contains("達成率：1/3", detail);
            Assert.Contains("btnReport: cannot be pressed", game.Tap("OnQuest_ReportButton_Clicked"));
            Assert.False((bool)game.Get("HomeQuestObject#2.IsCleared"));

            detail = game.Tap("HomeQuestObject#1.Select");
            Assert.Contains("txtDetail_Prize: 報酬：1,000オル", detail);
            Assert.Contains("btnReport: cannot be pressed", game.Tap("OnQuest_ReportButton_Clicked"));
            // Neither refused report changed money, items or finished quests.
            Assert.Equal("1000|1|0", game.Sql("select Money, (select count(*) from EITEM), (select count(*) from EQUEST) from ESTATUS"));
        }
    }
}
