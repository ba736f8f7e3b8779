/*
 * Drives the home screen's item shop and held-item list through `Game`, a harness that taps named
 * handlers and returns the screen text. Each test checks that text, then reads the database with
 * `Sql` or an object's field with `Get`. The first two tests buy with the Or tab and the apple tab
 * and track `Money` and `Apple` through each purchase. The third buys apple packs, which fail
 * until the test store stub is told to pay. The last test pages, sorts, filters and swipes a list
 * of eleven held items.
 */
using Xunit;

public class ShopTests
{
    [Fact]
    public void BuyingWithOrAddsItemsAndTakesTheMoney()
    {
        // The player starts with 3000 Money, so each purchase below can be traced by subtraction.
        using (var game = Game.AtHome(Game.Chara(1, 0) + "update ESTATUS set Money = 3000;", Game.AllHelpSeen))
        {
            game.Tap("OnItemShopButton_Clicked", "OnItemShop_BuyByOrButton_Clicked");
            // Pressing decide with no row chosen gives a prompt instead of a confirm dialog.
            Assert.Contains("txtNaiyo: アイテムを選択してください。", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
            // The OK taps close the prompt, then row 2 is chosen and raised twice before deciding.
            game.Tap("OnConfirm_ButtonOk_Clicked", "HomeItemObject#2.OnSelectButtonClicked", "HomeItemObject#2.OnIncreaseButtonClicked", "HomeItemObject#2.OnIncreaseButtonClicked");
            // The confirm dialog shows a total of 1,000 for the quantity chosen on row 2.
            Assert.Contains("合計:1,000オル", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
            Assert.Contains("txtHoldNum: x2", game.Tap("OnConfirm_ButtonYes_Clicked"));
            // 3000 - 1000 leaves 2000, with two EITEM rows for code 1002 but only one history row,
            // so history is kept per code, not per unit.
            Assert.Equal("2000|2|1", game.Sql("select Money, (select count(*) from EITEM where ItemCd = 1002), (select count(*) from EITEM_HISTORY where ItemCd = 1002) from ESTATUS"));

            // Row 6 is raised once, yet only one item-1500 row results and the row turns sold out.
            game.Tap("HomeItemObject#6.OnSelectButtonClicked", "HomeItemObject#6.OnIncreaseButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked", "OnConfirm_ButtonYes_Clicked");
            // That single item costs 1000, which takes Money from 2000 to 1000.
            Assert.Equal("1000|1", game.Sql("select Money, (select count(*) from EITEM where ItemCd = 1500) from ESTATUS"));
            Assert.True((bool)game.Get("HomeItemObject#6.IsSoldOut"));

            game.Tap("HomeItemObject#3.OnSelectButtonClicked", "HomeItemObject#3.OnIncreaseButtonClicked");
            // Row 3 at its raised quantity costs 1,200, which is more than the 1000 held, so a
            // shortage notice appears instead of a confirm dialog.
            Assert.Contains("txtNaiyo: オルが足りません。\\n購入金額:1,200オル", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
            // The refused purchase leaves Money untouched.
            Assert.Equal("1000", game.Sql("select Money from ESTATUS"));
        }
    }

    [Fact]
    public void BuyingWithApplesGivesOrSpacesSlotsAndNoAds()
    {
        using (var game = Game.AtHome(Game.Chara(1, 0) + "update ESTATUS set Apple = 160;", Game.AllHelpSeen))
        {
            game.Tap("OnItemShopButton_Clicked", "OnItemShop_BuyByAppleButton_Clicked", "OnItemShop_DescriptionDecideButton_Clicked");
            game.Tap("OnConfirm_ButtonYes_Clicked");
            // 160 apples drop to 155 and no EITEM row appears, so this first apple row pays out
            // Money rather than an item.
            Assert.Equal("11164|155|0", game.Sql("select Money, Apple, (select count(*) from EITEM) from ESTATUS"));

            game.Tap("HomeItemObject#8.OnSelectButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked", "OnConfirm_ButtonYes_Clicked");
            // Row 8 costs 30 apples (155 to 125), sets IsSkipAd, and the ad banner object is gone.
            Assert.Equal("125|1", game.Sql("select Apple, IsSkipAd from ESTATUS"));
            Assert.True(game.Get("CommonManager#1.objBanner") == null);
            // Switching tabs and waiting rebuilds the apple list, so row 8 is checked fresh.
            game.Tap("OnItemShop_BuyByOrButton_Clicked", "wait 2", "OnItemShop_BuyByAppleButton_Clicked", "wait 2", "HomeItemObject#8.OnSelectButtonClicked");
            // Once IsSkipAd is set, row 8 can no longer be bought.
            Assert.Contains("btnDetail_Decide: cannot be pressed", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));

            game.Tap("OnItemListWindow_NextButton_Clicked", "HomeItemObject#1.OnSelectButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked", "OnConfirm_ButtonYes_Clicked");
            // Row 1 of the next page costs 50 apples (125 to 75) and sets SalesKbn to 16.
            Assert.Equal("75|16", game.Sql("select Apple, SalesKbn from ESTATUS"));
            // Row 3 needs 100 apples against the 75 held, so it is refused with the required count
            // shown.
            Assert.Contains("txtNaiyo: 魔法のリンゴが足りません。\\n必要個数:100コ", game.Tap("HomeItemObject#3.OnSelectButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked"));
            game.Tap("OnConfirm_ButtonOk_Clicked");
            // The first OK closes the notice, so a second OK has no button to press.
            Assert.Contains("btnButtonOk: cannot be pressed", game.Tap("OnConfirm_ButtonOk_Clicked"));
            // The refused purchase leaves both Apple and KasekiKbn unchanged.
            Assert.Equal("75|0", game.Sql("select Apple, KasekiKbn from ESTATUS"));

            // A purchase whose row is no longer chosen fails, and must not block what comes after.
            game.Tap("HomeItemObject#5.OnSelectButtonClicked", "OnItemShop_DescriptionDecideButton_Clicked", "HomeItemObject#5.UnSelect");
            Assert.Contains("txtNaiyo: 購入に失敗しました。", game.Tap("OnConfirm_ButtonYes_Clicked"));
            // After the failure is dismissed, the Or tab still opens with its own title.
            Assert.Contains("txtTitle: オルでアイテムをかう", game.Tap("OnConfirm_ButtonOk_Clicked", "OnItemShop_BuyByOrButton_Clicked", "wait 2"));
        }
    }

    [Fact]
    public void ApplePacksAreUnpaidUnlessTheStorePays()
    {
        using (var game = Game.AtHome(Game.Chara(1, 0), Game.AllHelpSeen))
        {
            game.Tap("OnItemShopButton_Clicked", "OnItemShop_BuyAppleButton_Clicked");
            // Without the stub paying, the store declines and the reason is shown in parentheses.
            Assert.Contains("txtNaiyo: 購入に失敗しました。\\n(PaymentDeclined)", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
            // A declined purchase adds no apples.
            Assert.Equal("0", game.Sql("select Apple from ESTATUS"));

            // The test store stub is told to pay only the next purchase.
            game.CallStatic("Stubs", "UnityEngine.Purchasing.TestStore", "PayNextPurchase");
            game.Tap("OnConfirm_ButtonOk_Clicked", "HomeItemObject#2.OnSelectButtonClicked");
            // The paid pack on row 2 adds 525 apples, which shows on screen and in ESTATUS.
            Assert.Contains("txtApple: 525", game.Tap("OnItemShop_DescriptionDecideButton_Clicked"));
            Assert.Equal("525", game.Sql("select Apple from ESTATUS"));
        }
    }

    [Fact]
    public void ItemListPagesSortsFiltersAndSwipes()
    {
        // Held items whose number order differs from their date order.
        var items = "";
        // The codes are not in ascending order, so sorting by code gives a different list from
        // sorting by acquisition.
        int[] codes = { 1001, 1002, 1003, 1200, 1201, 1500, 2000, 2, 3, 4, 1 };
        for (int i = 0; i < codes.Length; i++)
        {
            // The stamp in each item row is raised by the loop index, so later entries in `codes`
            // count as acquired later.
            items += Game.Item(codes[i], 1).Replace("20260101000000", (20260101000000 + i).ToString());
        }
        using (var game = Game.AtHome(Game.Chara(1, 0) + items, Game.AllHelpSeen))
        {
            var list = game.Tap("OnMyHomeButton_Clicked", "OnMyHome_Item_Clicked");
            // Eleven held items fill two pages.
            Assert.Contains("txtPage: 1/2", list);
            Assert.Contains("txtOrderMode: 入手順", list);
            // By acquisition order, the slime jelly from code 1001 comes first.
            Assert.Equal("スライムゼリー", game.Get("HomeItemObject#1.txtTop.text"));

            // The sort button switches to number order.
            Assert.Contains("txtOrderMode: №順", game.Tap("OnItemListWindow_SortButton_Clicked"));
            Assert.Equal("スライムゼリー", game.Get("HomeItemObject#1.txtTop.text"));
            Assert.Equal("コウモリの羽", game.Get("HomeItemObject#2.txtTop.text"));
            // In number order, the low codes 1 to 4 come ahead of the 1000s, which puts the
            // alchemy powder on row 5.
            Assert.Equal("錬金の粉", game.Get("HomeItemObject#5.txtTop.text"));
            Assert.Equal("歌石 - ノーマル", game.Get("HomeItemObject#10.txtTop.text"));

            Assert.Contains("txtPage: 2/2", game.Tap("OnItemListWindow_NextButton_Clicked"));
            Assert.Contains("txtPage: 1/2", game.Tap("OnItemListWindow_PrevButton_Clicked"));
            // A horizontal drag from x 800 to x 600 turns to the next page, and the reverse drag
            // turns back.
            Assert.Contains("txtPage: 2/2", game.Tap("down 800 500", "up 600 500"));
            Assert.Contains("txtPage: 1/2", game.Tap("down 600 500", "up 800 500"));
            // The same drag at y 1500 turns no page.
            Assert.DoesNotContain("txtPage", game.Tap("down 600 1500", "up 800 1500"));

            // The display button filters the list down to materials, which here are four rows on a
            // single page.
            var materials = game.Tap("OnItemListWindow_DisplayButton_Clicked");
            Assert.Contains("txtDispMode: 素材のみ", materials);
            Assert.Contains("txtPage: 1/1", materials);
            Assert.Equal(4, game.Get("HomeManager#1.objItemListControls.TItems.Count"));

            game.Tap("OnItemListWindow_CloseButton_Clicked");
            // Closing hides the item list sub-window.
            Assert.False((bool)game.Get("HomeManager#1.objSubWindow_ItemList.activeSelf"));
        }
    }
}
