/*
 * Tests the roadside stall: stocking held rows onto numbered sale spaces, selling them over time,
 * and refilling a space. The harness taps stall handlers, where `OnRoten_SaleWakuButton_Clicked`
 * takes a space argument, then checks `SaleKbn` in EITEM, ESTATUS fields, player prefs and the
 * state of each space's object. Stocking moves rows from `SaleKbn` 0 to the space's value, and
 * cancelling moves them back. Selling removes stocked rows and pays Money.
 */
using Xunit;

public class StallTests
{
    [Fact]
    public void StockingPutsChosenRowsOnASpaceAndCancelTakesThemBack()
    {
        var stock = Game.Item(1, 1) + Game.Item(1, 2) + Game.Item(1, 3) + Game.Item(2000, 1, 2, 2, 50, 0, 1);
        using (var game = Game.AtHome(Game.Chara(1, 0) + stock, Game.AllHelpSeen))
        {
            game.Tap("OnRotenButton_Clicked");
            // Opening the stall sets SalesKbn in ESTATUS to 3.
            Assert.Equal("3", game.Sql("select SalesKbn from ESTATUS"));
            // Space 1 starts empty, space 3 is locked behind a quest and space 6 behind apples.
            Assert.True((bool)game.Get("RotenItemObject#1.objEmpty.activeSelf"));
            Assert.True((bool)game.Get("RotenItemObject#3.objUnlock_Quest.activeSelf"));
            Assert.True((bool)game.Get("RotenItemObject#6.objUnlock_Apple.activeSelf"));

            Assert.Contains("txtNaiyo: [アイテムスペース４]\\nバンじいの家で発生するクエストを", game.Tap("RotenItemObject#4.OnMainButtonClicked"));
            // The argument 32 opens the lock notice for space six, which differs from the quest
            // lock on space four.
            Assert.Contains("txtNaiyo: [アイテムスペース６]\\nアイテムモールで魔法のリンゴ100コを", game.Tap("OnConfirm_ButtonOk_Clicked", "OnRoten_SaleWakuButton_Clicked 32"));

            var list = game.Tap("OnConfirm_ButtonOk_Clicked", "OnRoten_SaleWakuButton_Clicked 1");
            Assert.Contains("txtTitle: 販売スペース1\\n商品選択", list);
            Assert.Contains("txtTop: スライムゼリー", list);
            Assert.Contains("txtTop: 歌石 - レア", list);
            game.Tap("HomeItemObject#1.OnIncreaseButtonClicked", "HomeItemObject#1.OnIncreaseButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked");
            // Two raises on row 1 put two item-1 rows on space 1, so the largest SaleKbn group is
            // value 1 with two rows.
            Assert.Equal("1|2", game.Sql("select SaleKbn, count(*) from EITEM where ItemCd = 1 group by SaleKbn order by SaleKbn desc limit 1"));
            Assert.Equal("x2", game.Get("RotenItemObject#1.txtItem.text"));
            // Stocking for the first time sets the K_QUEST_2 pref to 1.
            Assert.Contains("K_QUEST_2\ti\t1", game.Prefs());

            game.Tap("OnRoten_SaleWakuButton_Clicked 2", "HomeItemObject#2.OnIncreaseButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked");
            // The stone goes to space 2 with SaleKbn 2, and KasekiKbn stays 0.
            Assert.Equal("2|0", game.Sql("select SaleKbn, KasekiKbn from EITEM where ItemCd = 2000"));

            game.Tap("OnRoten_SaleWakuButton_Clicked 1", "OnRoten_ItemCancelButton_Clicked");
            // Cancelling space 1 sets its rows back to SaleKbn 0, which empties the space.
            Assert.Equal("0", game.Sql("select count(*) from EITEM where SaleKbn = 1"));
            Assert.True((bool)game.Get("RotenItemObject#1.objEmpty.activeSelf"));
        }
    }

    [Fact]
    public void SellingPaysForEachStockedRowUntilSoldOut()
    {
        // A stone that makes the voltage meter fill eleven times as fast.
        var stock = Game.Item(1, 1, 1, 0, 0, 1) + Game.Item(1, 2, 1, 0, 0, 1) + Game.Item(2000, 1, 5, 11, 10000, 0, 1);
        // SalesKbn is set to 3 ahead of time, so the stall opens with spaces 1 and 2 unlocked.
        using (var game = Game.AtHome(Game.Chara(1, 0) + stock + "update ESTATUS set SalesKbn = 3;", Game.AllHelpSeen))
        {
            game.Tap("OnRotenButton_Clicked");
            float before = (float)game.Get("HomeManager#1.objRotenControls.imgVoltage.fillAmount");
            game.Tap("OnRoten_TapButton_Clicked");
            // A tap on the stall moves the voltage meter.
            Assert.NotEqual(before, game.Get("HomeManager#1.objRotenControls.imgVoltage.fillAmount"));

            game.Tap("wait 12");
            // After twelve seconds, both stocked item-1 rows are deleted and Money reaches 1100.
            Assert.Equal("0|1100", game.Sql("select count(*), (select Money from ESTATUS) from EITEM where ItemCd = 1"));
            // Selling out raises the sold-out notice and empties space 1.
            Assert.True((bool)game.Get("HomeManager#1.objCommonControls.objInfo_SoldOut.activeSelf"));
            Assert.True((bool)game.Get("RotenItemObject#1.objEmpty.activeSelf"));

            game.Tap("OnFrameCloseButton_Clicked", "OnInformation_SoldOutButton_Clicked");
            // Following the sold-out notice leads back to the stall window.
            Assert.True((bool)game.Get("HomeManager#1.objSubWindow_Roten.activeSelf"));
        }
    }

    [Fact]
    public void FullRefillsASpaceWithMoreOfItsKind()
    {
        var stock = "";
        for (int i = 1; i <= 12; i++)
        {
            // Twelve item-2 rows are held, and only the first two are made with the stocked flag.
            stock += Game.Item(2, i, 1, 0, 0, i <= 2 ? 1 : 0);
        }
        using (var game = Game.AtHome(Game.Chara(1, 0) + stock + "update ESTATUS set SalesKbn = 3;", Game.AllHelpSeen))
        {
            game.Tap("OnRotenButton_Clicked", "OnRoten_SaleWakuButton_Clicked 2", "OnRoten_FullButton_Clicked");
            // Full on an empty space finds no kind to refill, so still only two rows are stocked.
            Assert.Equal("2", game.Sql("select count(*) from EITEM where SaleKbn <> 0"));

            game.Tap("OnRoten_SaleWakuButton_Clicked 1", "OnRoten_FullButton_Clicked");
            // Full on space 1 tops it up from the held item-2 rows to ten.
            Assert.Equal("10", game.Sql("select count(*) from EITEM where SaleKbn = 1"));
            Assert.Equal("x10", game.Get("RotenItemObject#1.txtItem.text"));

            game.Tap("OnRoten_SaleWakuButton_Clicked 1", "OnRoten_FullButton_Clicked");
            // Pressing Full again on a full space adds nothing, even with two rows still
            // unstocked.
            Assert.Equal("10", game.Sql("select count(*) from EITEM where SaleKbn = 1"));
        }
    }
}
