/*
 * Checks the home status window, the song-stone slots, alchemy and rebirth. Each case builds a
 * save for Game.AtHome from SQL snippets made by Game.Chara and Game.Item, plus extra update
 * statements. It then taps UI handlers by name, for example
 * "HomeItemObject#2.OnSelectButtonClicked" for the second list entry. Tap returns the text the
 * screen shows, and the tests search that text. Results are also read back from the ESTATUS,
 * ECHARA and EITEM tables and from the stored preference lines.
 */
using Xunit;

public class MyHomeTests
{
    [Fact]
    public void StatusShowsTheCharacterAndOpensTheFirstSlotKeepingWonSlots()
    {
        // KasekiKbn starts at 2 and opening the status window stores 3. It behaves as a set of
        // slot bits: slot 1 is added to slot 2, so exactly slots 1 and 2 lose their lock and slot
        // 3 keeps it.
        using (var game = Game.AtHome(Game.Chara(2, 0, 30) + Game.Item(1500, 1) + "update ESTATUS set KasekiKbn = 2;", Game.AllHelpSeen))
        {
            var status = game.Tap("OnMyHomeButton_Clicked");
            Assert.Contains("txtName: Mia", status);
            Assert.Contains("txtLv: Lv. 2", status);
            Assert.Contains("txtExp: あと 120", status);
            Assert.Contains("txtAtk: 0", status);
            Assert.Contains("txtRate_Exp: 経験値 120%", status);
            Assert.Equal("3", game.Sql("select KasekiKbn from ESTATUS"));
            Assert.False((bool)game.Get("KasekiItemObject#1.objLock.activeSelf"));
            Assert.False((bool)game.Get("KasekiItemObject#2.objLock.activeSelf"));
            Assert.True((bool)game.Get("KasekiItemObject#3.objLock.activeSelf"));
        }
    }

    [Fact]
    public void SongStonesGoIntoOpenSlotsAndReplaceTheOneThere()
    {
        // Both stones are item 2000. The Replace changes the timestamp text in the first stone's
        // insert only, so the two rows differ in it.
        var stones = Game.Item(2000, 1, 1, 3, 30).Replace("20260101000000", "20260101000001") + Game.Item(2000, 2, 1, 3, 50);
        using (var game = Game.AtHome(Game.Chara(1, 0, 30) + stones, Game.AllHelpSeen))
        {
            game.Tap("OnMyHomeButton_Clicked");
            // Slots 3 and 5 are still locked, so tapping them only shows their unlock condition.
            // Each message must be closed with OK before the next slot can be tapped.
            Assert.Contains("txtNaiyo: [歌石スロット３]\\nバンじいの家で発生するクエストを", game.Tap("OnMyHome_Kaseki3_Clicked"));
            Assert.Contains("txtNaiyo: [歌石スロット５]\\nアイテムモールで魔法のリンゴ150コを", game.Tap("OnConfirm_ButtonOk_Clicked", "OnMyHome_Kaseki5_Clicked"));

            // Slot 1 is open, so tapping it lists the stones, and the first stone, speed +30, is
            // selected.
            var list = game.Tap("OnConfirm_ButtonOk_Clicked", "OnMyHome_Kaseki1_Clicked");
            Assert.Contains("txtTitle: 歌石スロット1\\n歌石選択", list);
            Assert.Contains("txtDetail_Desc: せいのう：すばやさ+30", list);
            var equipped = game.Tap("OnItemShop_DescriptionDecideButton_Clicked");
            // Speed reads 40 with the +30 stone, so the base speed before any stone is 10.
            Assert.Contains("txtSpd: 40", equipped);
            // The slot number is stored on the equipped stone's row. Rows are ordered by SeqNo, so
            // the first stone holds 1 and the second holds 0.
            Assert.Equal("1|0", game.Sql("select group_concat(KasekiKbn, '|') from (select KasekiKbn from EITEM order by SeqNo)"));

            // Choosing the second stone for the same slot replaces the first. Speed becomes 10 +
            // 50 = 60, and the slot marker moves to the second row.
            game.Tap("OnMyHome_Kaseki1_Clicked", "HomeItemObject#2.OnSelectButtonClicked");
            Assert.Contains("txtSpd: 60", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
            Assert.Equal("0|1", game.Sql("select group_concat(KasekiKbn, '|') from (select KasekiKbn from EITEM order by SeqNo)"));
        }
    }

    [Fact]
    public void AlchemyTurnsMaterialsIntoAStoneOrWearsTheStonesDown()
    {
        var materials = Game.Item(1, 1) + Game.Item(1, 2) + Game.Item(1003, 1, 1, 12, 200);
        using (var game = Game.AtHome(Game.Chara(1, 0, 30) + materials + "update ESTATUS set Money = 5000;", Game.AllHelpSeen))
        {
            game.Tap("OnMyHomeButton_Clicked", "OnMyHome_Renkin_Clicked");
            // The decide button stays disabled until materials are chosen.
            Assert.False((bool)game.Get("HomeManager#1.objItemListControls.btnRenkin_Decide.interactable"));
            // Two of the first listed material and one of the second are chosen, which gives a
            // base cost of 1,173.
            game.Tap("HomeItemObject#1.OnIncreaseButtonClicked", "HomeItemObject#1.OnIncreaseButtonClicked", "HomeItemObject#2.OnIncreaseButtonClicked");
            Assert.Equal("1,173", game.Get("HomeManager#1.objItemListControls.txtRenkin_BaseCost.text"));
            // The extra cost and the success rate change with each step of the rate buttons. The
            // rate reaches 100.0% after the last +10.
            Assert.Contains("txtRenkin_Cost: 100", game.Tap("OnItemListWindow_OrChangeButton_Clicked 10"));
            Assert.Contains("txtRenkin_Cost: 50", game.Tap("OnItemListWindow_OrChangeButton_Clicked -2"));
            Assert.Contains("txtRenkin_Cost: 10", game.Tap("OnItemListWindow_OrChangeButton_Clicked -10"));
            Assert.Contains("txtRenkin_Rate: 100.0％", game.Tap("OnItemListWindow_OrChangeButton_Clicked 10"));
            Assert.True((bool)game.Get("HomeManager#1.objItemListControls.btnRenkin_Decide.interactable"));

            var made = game.Tap("OnItemListWindow_RenkinDecideButton_Clicked", "OnConfirm_ButtonYes_Clicked", "wait 3");
            Assert.Contains("txtNaiyo: 錬金に成功しました！\\n(こうげき力+20)", made);
            // 5000 - 3727 = 1273, which is the base cost of 1,173 plus an extra cost of 100.
            Assert.Equal("3727", game.Sql("select Money from ESTATUS"));
            // All materials are used up. The only row left is the new stone: item 2000, ability
            // kind 1, value 20, rarity 1.
            Assert.Equal("2000|1|20|1", game.Sql("select ItemCd, AbilityKbn1, Ability1, RareKbn from EITEM"));
            // Preference lines read key, type tag and value, separated by tabs. Here the integer
            // K_QUEST_1 is set to 1.
            Assert.Contains("K_QUEST_1\ti\t1", game.Prefs());
        }

        var stoneAndMaterials = Game.Item(2000, 1, 5, 1, 100) + Game.Item(1, 1) + Game.Item(1, 2);
        using (var game = Game.AtHome(Game.Chara(1, 0, 30) + stoneAndMaterials + "update ESTATUS set Money = 100000;", Game.AllHelpSeen))
        {
            game.Tap("OnMyHomeButton_Clicked", "OnMyHome_Renkin_Clicked", "HomeItemObject#1.OnIncreaseButtonClicked", "HomeItemObject#1.OnIncreaseButtonClicked", "HomeItemObject#2.OnIncreaseButtonClicked");
            // With an existing stone of ability 100 in the mix, the rate shows 0.0%, so the
            // attempt fails.
            Assert.Equal("0.0％", game.Get("HomeManager#1.objItemListControls.txtRenkin_Rate.text"));
            Assert.Contains("txtNaiyo: 錬金に失敗しました…", game.Tap("OnItemListWindow_RenkinDecideButton_Clicked", "OnConfirm_ButtonYes_Clicked", "wait 3"));
            var ability = long.Parse(game.Sql("select Ability1 from EITEM where ItemCd = 2000"));
            // A failed attempt still wears the stone down, to a value between 81 and 97, and it
            // also uses up the item-1 materials.
            Assert.InRange(ability, 81, 97);
            Assert.Equal("0", game.Sql("select count(*) from EITEM where ItemCd = 1"));
        }

        // With only 50 money, the decide button refuses a press both with no material and with one
        // material chosen. Money stays 50 and all 3 item rows remain.
        using (var game = Game.AtHome(Game.Chara(1, 0, 30) + materials + "update ESTATUS set Money = 50;", Game.AllHelpSeen))
        {
            game.Tap("OnMyHomeButton_Clicked", "OnMyHome_Renkin_Clicked");
            Assert.Contains("btnRenkin_Decide: cannot be pressed", game.Tap("OnItemListWindow_RenkinDecideButton_Clicked"));
            game.Tap("HomeItemObject#1.OnIncreaseButtonClicked");
            Assert.Contains("btnRenkin_Decide: cannot be pressed", game.Tap("OnItemListWindow_RenkinDecideButton_Clicked"));
            Assert.Equal("50|3", game.Sql("select Money, (select count(*) from EITEM) from ESTATUS"));
        }
    }

    [Fact]
    public void RebirthNeedsLevelAndApplesAndResetsTheCharacterStronger()
    {
        // At level 79 with one apple, the rebirth button cannot be pressed and level, rebirth
        // count and apples are left unchanged.
        using (var game = Game.AtHome(Game.Chara(79, 500, 30) + "update ESTATUS set Apple = 1;", Game.AllHelpSeen))
        {
            game.Tap("OnMyHomeButton_Clicked", "OnMyHome_Tensei_Clicked");
            Assert.Contains("btnTensei_Decide: cannot be pressed", game.Tap("OnMyHome_DoTenseiButton_Clicked"));
            Assert.Equal("79|0|1", game.Sql("select Level, TenseiCnt, Apple from ECHARA, ESTATUS"));
        }

        using (var game = Game.AtHome(Game.Chara(80, 500, 30) + "update ESTATUS set Apple = 1;", Game.AllHelpSeen))
        {
            // At level 80 the confirm window shows the apple cost and the attack after rebirth,
            // and it enables the decide button.
            var asked = game.Tap("OnMyHomeButton_Clicked", "OnMyHome_Tensei_Clicked");
            Assert.Contains("txtTensei_Apple: 1コ", asked);
            Assert.Contains("txtTensei_Atk: 20 → 30", asked);
            Assert.True((bool)game.Get("HomeManager#1.objConfirmControls.btnTensei_Decide.interactable"));
            // Cancelling leaves level 80, attack 500 and rebirth count 0 untouched.
            game.Tap("OnMyHome_CancelTenseiButton_Clicked");
            Assert.Equal("80|500|0", game.Sql("select Level, Atk, TenseiCnt from ECHARA"));

            Assert.Contains("txtNaiyo: 転生が完了しました！", game.Tap("OnMyHome_Tensei_Clicked", "OnMyHome_DoTenseiButton_Clicked"));
            // Rebirth sets the level back to 1, with attack 30, speed 12 and rate 1. It counts one
            // rebirth and spends the single apple.
            Assert.Equal("1|30|12|1|1|0", game.Sql("select Level, Atk, Spd, Rate, TenseiCnt, Apple from ECHARA, ESTATUS"));
            Assert.Contains("K_QUEST_9\ti\t1", game.Prefs());
        }
    }
}
