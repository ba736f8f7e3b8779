/*
 * Covers the opening talk with its name entry, the library's item, monster and scenario pages, and
 * the help windows. The first test starts from the title scene with an empty database and plays
 * through naming into the first battle. The others start at home and check listings against
 * ESTATUS, EITEM_HISTORY and ESENARIO rows. The help test also checks the player prefs that record
 * which help pages have been seen. Each step is checked through screen text, `Sql` results and
 * `Get` on window objects.
 */
using Xunit;

public class TalkLibraryHelpTests
{
    [Fact]
    public void OpeningTalkAsksForANameRefusesBadOnesAndStartsPlay()
    {
        using (var game = new Game())
        {
            // The waits let each talk line finish before the next tap moves on.
            game.Tap("ChangeSceneMain scnTitle scnHome", "wait 2", "OnTalking_Clicked", "wait 2", "OnTalking_Clicked", "wait 2");
            Assert.Contains("txtPlaceHolder: 主人公の名前を入力してください", game.Tap("OnTalking_Clicked"));

            // A nine-character name is over the eight-character limit and is refused.
            Assert.Contains("txtPlaceHolder: ８文字以内で入力してください", game.Tap("InputField#1.set_text ABCDEFGHI", "OnConfirm_ButtonOk_Clicked"));
            foreach (var bad in new[] { "Mi%a", "Mi_a", "Mi\"a", "select" })
            {
                // Each name is refused for a character it contains, and the field is then cleared
                // and submitted so the next case starts fresh.
                Assert.Contains("txtPlaceHolder: 使用できない文字があります", game.Tap("InputField#1.set_text " + bad, "OnConfirm_ButtonOk_Clicked", "InputField#1.set_text", "OnConfirm_ButtonOk_Clicked"));
            }
            // None of the refused names is stored.
            Assert.Equal("", game.Sql("select CharaName from ESTATUS"));

            Assert.Contains("txtSerif: Miaね！ドアのむこうへ行こう！", game.Tap("InputField#1.set_text Mia", "OnConfirm_ButtonOk_Clicked", "wait 2"));
            // An accepted name is written to ESTATUS and shown in the next talk line.
            Assert.Equal("Mia", game.Sql("select CharaName from ESTATUS"));

            Assert.Contains("txtBunsyo: こうしてMiaのシュギョーがはじまった。", game.Tap("OnTalking_Clicked", "wait 3"));
            game.Tap("OnTalking_Clicked");
            // After the last line, the talk window no longer takes taps.
            Assert.Contains("objSubWindow_Talk: cannot be pressed", game.Tap("OnTalking_Clicked"));
            // The opening sets StoryNo to 1 and records scenario 1 as seen.
            Assert.Equal("1|1", game.Sql("select StoryNo, (select group_concat(SenarioCd) from ESENARIO) from ESTATUS"));
            Assert.True((bool)game.Get("HomeTutorialManager#1.objWindow_Hajimeni.activeSelf"));

            game.Tap("HomeTutorialManager#1.OnHelp_HajimeButton_Close_Clicked");
            var started = game.Tap("HomeTutorialManager#1.OnHelp_HelpCloseButton_Clicked", "OnConfirm_ButtonOk_Clicked", "wait 5");
            Assert.Contains("txtResult: 経験値:", started);
            // Closing the help and confirming starts a battle that reaches its result screen.
            Assert.True((bool)game.Get("HomeManager#1.objSubWindow_Battle.activeSelf"));
            // The output shows no exception text.
            Assert.DoesNotContain("Exception", started);
        }
    }

    [Fact]
    public void LibraryNamesWhatWasMetAndReplaysScenarios()
    {
        // Floors up to 2 are reached, items 1, 4 and 1001 are recorded as met, and scenario 1 is
        // recorded as seen.
        using (var game = Game.AtHome("update ESTATUS set MaxFloorNo = 2; insert into EITEM_HISTORY values (1); insert into EITEM_HISTORY values (4); insert into EITEM_HISTORY values (1001); insert into ESENARIO values (1);", Game.AllHelpSeen))
        {
            var items = game.Tap("OnLibraryButton_Clicked", "OnLibray_ItemButton_Clicked");
            Assert.Contains("txtTop: スライムゼリー", items);
            Assert.Contains("txtBottom1: 入手先:スライムのドロップ", items);
            Assert.Contains("txtDetail_Desc: 1階に出現するスライムから入手可能", items);
            Assert.Equal("スライムゼリー", game.Get("HomeItemObject#1.txtTop.text"));
            Assert.Equal("ドラゴンの鱗", game.Get("HomeItemObject#7.txtTop.text"));
            // Items not in EITEM_HISTORY appear only as question marks, so unmet item 1002 is
            // never named.
            Assert.Contains("txtTop: ？？？？？", items);
            Assert.DoesNotContain("コウモリの羽", items);
            Assert.Contains("txtBottom1: 入手先:錬金またはクエスト", game.Tap("OnItemListWindow_PrevButton_Clicked", "OnItemListWindow_PrevButton_Clicked", "OnItemListWindow_PrevButton_Clicked"));
            // Prev wraps from the first page and reaches the page that holds the alchemy powder.
            Assert.Contains("txtTop: 錬金の粉", game.Tap("OnItemListWindow_PrevButton_Clicked"));

            var monsters = game.Tap("OnLibray_MonsterButton_Clicked");
            Assert.Contains("txtTop: ガーゴイル", monsters);
            // A monster's unmet drop is masked in the same way as an unmet item.
            Assert.Contains("txtBottom1: ？？？？？をドロップ", monsters);
            Assert.Contains("txtDetail_Desc: 1階に出現 / スライムゼリーをドロップ", monsters);
            // The minotaur is not listed, so the monster list does not show every monster.
            Assert.DoesNotContain("ミノタウロス", monsters);
            Assert.Equal("？？？？？", game.Get("HomeItemObject#5.txtTop.text"));
            // Row 2 shows its number label even when the monster is masked.
            Assert.Equal("No.2", game.Get("HomeItemObject#2.txtHoldNum.text"));

            var scenarios = game.Tap("OnLibray_SenarioButton_Clicked");
            Assert.Contains("txtTop: 1階クリアシナリオ", scenarios);
            // Only scenarios recorded in ESENARIO are listed.
            Assert.DoesNotContain("2階クリアシナリオ", scenarios);
            // Replaying row 2 plays the floor 1 clear scenario.
            Assert.Contains("txtSerif: バリアがやぶられた……！", game.Tap("HomeItemObject#2.OnSelectButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked", "wait 2"));
            game.Tap("OnTalking_Clicked", "wait 2", "OnTalking_Clicked");
            Assert.True((bool)game.Get("HomeManager#1.objSubWindow_ItemList.activeSelf"));
            // When the replay ends, the scenario library is open again.
            Assert.Equal("シナリオずかん", game.Get("HomeManager#1.objItemListControls.txtTitle.text"));
            // Replaying does not change NowFloorNo or MaxFloorNo.
            Assert.Equal("1|2", game.Sql("select NowFloorNo, MaxFloorNo from ESTATUS"));

            game.Tap("OnFrameCloseButton_Clicked", "OnBattle_DoorButton_Clicked", "OnConfirmButton_ManualBattle_Clicked");
            game.Tap("OnLibraryButton_Clicked", "OnLibray_SenarioButton_Clicked");
            // While a door battle is under way, scenarios cannot be viewed.
            Assert.Contains("txtNaiyo: ドアに挑戦中の時は、\\nシナリオを見れません。", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
        }
    }

    [Fact]
    public void HelpOpensOnceOnAFirstVisitAndPagesThroughTheMenu()
    {
        using (var game = Game.AtHome())
        {
            Assert.Contains("txtTitle: あたしの家について", game.Tap("OnMyHomeButton_Clicked"));
            // The first visit home opens the help and sets the OpenTheDoor1_tutorial pref to 8.
            Assert.Contains("OpenTheDoor1_tutorial\ti\t8", game.Prefs());
            game.Tap("HomeTutorialManager#1.OnHelp_HelpCloseButton_Clicked", "OnConfirm_ButtonOk_Clicked", "OnFrameCloseButton_Clicked");
            game.Tap("OnMyHomeButton_Clicked");
            // On the second visit, no help manager is attached, so the help opens only once.
            Assert.Null(game.Get("HomeManager#1.objHelpControls.myManager"));
            // The K_QUEST_3 pref is not set by the automatic help.
            Assert.DoesNotContain("K_QUEST_3", game.Prefs());

            game.Tap("OnOptionButton_Clicked", "OnOption_HelpButtonClicked");
            var home = game.Tap("HomeTutorialManager#1.OnHelp_HomeButton_Clicked");
            Assert.Contains("txtTitle: ホーム画面について", home);
            // The home help has two pages, and Next and Prev move between them.
            Assert.Contains("txtPageNum: 1/2", home);
            Assert.Contains("txtPageNum: 2/2", game.Tap("HomeTutorialManager#1.OnHelp_NextButton_Clicked"));
            Assert.Contains("txtPageNum: 1/2", game.Tap("HomeTutorialManager#1.OnHelp_PrevButton_Clicked"));
            // Opening the home help from the menu sets K_QUEST_3 to 1.
            Assert.Contains("K_QUEST_3\ti\t1", game.Prefs());

            game.Tap("HomeTutorialManager#1.OnHelp_HelpCloseButton_Clicked");
            // Closing a help page returns to the help menu, not to the home screen.
            Assert.True((bool)game.Get("HomeTutorialManager#1.objMenu.activeSelf"));
            game.Tap("HomeTutorialManager#1.OnMenuCloseButton_Clicked");
            // Closing the menu detaches the help manager.
            Assert.Null(game.Get("HomeManager#1.objHelpControls.myManager"));
        }
    }
}
