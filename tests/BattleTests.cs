/*
 * Drives the home battle screen through the Game harness. Each test starts at home from a save
 * changed by SQL, taps buttons and waits game seconds. It then checks the printed texts, live
 * object members, saved rows and PlayerPrefs. The tests cover auto and manual kills with their
 * rewards, the burst item, floor changes, door battles and escape, the three-hour skip, and the
 * ending after the last door. Disposing a Game quits it, and each new Game gets its own data
 * folder, so no state carries from one using block to the next.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BattleTests
{
    [Fact]
    public void AutoKillsGiveExpMoneyAndDropsAndDoubleHitsKeepTheirFont()
    {
        // Two equipped stones: every hit doubles (DoubleAtk 100%) and every kill drops (DropUp).
        var stones = Game.Item(2000, 1, 4, 8, 1000, 0, 1) + Game.Item(2000, 2, 5, 15, 40000, 0, 2);
        // Chara(1, 20, 90) saves level 1, Atk 20, Spd 10, Rate 1 and Exp 90, and the status row
        // starts with 1000 money, which the money check below must exceed.
        using (var game = Game.AtHome(Game.Chara(1, 20, 90) + stones))
        {
            var auto = game.Tap("wait 8");
            // The alternatives accept either of two outcomes for the exp, the money and the
            // dropped item, so the check holds whatever the random battle gave.
            Assert.Matches("txtResult: 経験値:<color=aqua>(30|45)</color>　オル:<color=yellow>(15|24)</color>　アイテム:<color=white>(スライムゼリー|コウモリの羽)</color>", auto);
            // Exp 90 plus the kills' exp reaches level 2 and no further, and the level-up shows as
            // Atk 20 to 22 and Spd 10 to 11 while Rate stays 1.
            Assert.Equal("2|22|11|1", game.Sql("select Level, Atk, Spd, Rate from ECHARA"));
            Assert.True(long.Parse(game.Sql("select Money from ESTATUS")) > 1000);
            // Drops are item codes 1 and 2, apart from the stones saved as code 2000, and each
            // drop must be saved both as an owned item and in the history.
            Assert.NotEqual("0", game.Sql("select count(*) from EITEM where ItemCd in (1, 2)"));
            Assert.NotEqual("0", game.Sql("select count(*) from EITEM_HISTORY where ItemCd in (1, 2)"));

            // The damage popups are read as live objects, and a popup whose tmpDamage is empty
            // shows no number and is skipped.
            var popups = ((IEnumerable)game.Get("HomeManager#1.objBattleControls.objDamages")).Cast<object>().ToList();
            foreach (var popup in popups)
            {
                var shown = (string)Game.Member(popup, "tmpDamage");
                if (!string.IsNullOrEmpty(shown))
                {
                    // The rule checked here is that a shown damage of 60 or more uses the critical
                    // font and anything less uses the normal one.
                    bool critical = long.Parse(shown) >= 60;
                    Assert.Equal(critical ? "fntCritical" : "fntNormal", Game.Member(popup, "txtDamage.font.name"));
                }
            }

            // A number that is fading out is drawn with its fading alpha.
            bool seenFading = false;
            // At most 100 steps of 0.05 seconds, five game seconds in all, stopping at the first
            // fading popup seen.
            for (int i = 0; i < 100 && !seenFading; i++)
            {
                game.Tap("wait 0.05");
                foreach (var popup in popups)
                {
                    var drawn = (System.Array)Game.Member(popup, "txtDamage.renderedVertices");
                    if (drawn.Length > 0 && (float)Game.Member(popup, "GradientionTopColor.a") < 0.7f)
                    {
                        // Vertex alpha is a byte, so 0.7 of 255 is about 178, and the check allows
                        // anything under 200.
                        Assert.True((byte)Game.Member(drawn.GetValue(0), "color.a") < 200);
                        seenFading = true;
                    }
                }
            }
            Assert.True(seenFading);

            // Each click switches the button's label, and after the first click the battle window
            // itself is hidden.
            Assert.Contains("txtBattleWindow: タップパネルをひらく", game.Tap("OnBattleWindowButton_Clicked"));
            Assert.False((bool)game.Get("HomeManager#1.objBattleControls.objBattleWindow.activeSelf"));
            Assert.Contains("txtBattleWindow: タップパネルをとじる", game.Tap("OnBattleWindowButton_Clicked"));

            game.Tap("OnMyHomeButton_Clicked");
            Assert.False((bool)game.Get("HomeManager#1.objSubWindow_Battle.activeSelf"));
            game.Tap("OnFrameCloseButton_Clicked");
            Assert.True((bool)game.Get("HomeManager#1.objSubWindow_Battle.activeSelf"));
        }
    }

    [Fact]
    public void ManualKillsGiveTenTimesAndHoldingWithTheBurstItemKeepsAttacking()
    {
        using (var game = Game.AtHome(Game.Chara() + Game.Item(10012, 1)))
        {
            // A tap with no pointer-up stays held for the 20 seconds, so bursting goes on the
            // whole time.
            var held = game.Tap("OnTapWindow_Clicked", "wait 20");
            Assert.True((bool)game.Get("HomeManager#1.isBursting"));
            Assert.Matches("txtResult: 経験値:<color=aqua>(100|150)\\(↑\\)</color>　オル:<color=yellow>(50|80)\\(↑\\)</color>", held);
            // Releasing ends the burst, and the burst is not ready again straight away.
            game.Tap("OnTapWindow_PointerUp");
            Assert.False((bool)game.Get("HomeManager#1.isBursting"));
            Assert.False((bool)game.Get("HomeManager#1.isBurstReady"));
        }
    }

    [Fact]
    public void FloorChangeWrapsBetweenOneAndTheHighestFloor()
    {
        // With the fresh save's MaxFloorNo of 1, the floor and escape buttons are disabled and no
        // confirm window opens.
        using (var first = Game.AtHome())
        {
            Assert.Contains("btnFloor: cannot be pressed", first.Tap("OnBattle_ChangeFloorButton_Clicked"));
            Assert.Contains("btnEscape: cannot be pressed", first.Tap("OnBattle_EscapeButton_Clicked"));
            Assert.False((bool)first.Get("HomeManager#1.objConfirmControls.objMain.activeSelf"));
        }
        // Only MaxFloorNo changes here, so NowFloorNo stays 1, and at floor 1 of 3 the door button
        // is disabled.
        using (var game = Game.AtHome("update ESTATUS set MaxFloorNo = 3;"))
        {
            Assert.Contains("btnDoor: cannot be pressed", game.Tap("OnBattle_DoorButton_Clicked"));
            Assert.False((bool)game.Get("HomeManager#1.objConfirmControls.objMain.activeSelf"));
            game.Tap("OnBattle_ChangeFloorButton_Clicked");
            // From floor 1, pressing Next twice gives 2 then 3, Next again wraps to 1, and Prev
            // from 1 wraps back to 3.
            Assert.Contains("txtFloor: 3F", game.Tap("OnBattle_ChangeFloorNextButton_Clicked", "OnBattle_ChangeFloorNextButton_Clicked"));
            Assert.Contains("txtFloor: 1F", game.Tap("OnBattle_ChangeFloorNextButton_Clicked"));
            Assert.Contains("txtFloor: 3F", game.Tap("OnBattle_ChangeFloorPrevButton_Clicked"));
            var arrived = game.Tap("OnBattle_ChangeFloorDecideButton_Clicked");
            Assert.Contains("txtNaiyo: 3Fにとうちゃくしました！", arrived);
            Assert.Contains("txtSubWindow_Title: シュギョーのとう 3F", arrived);
            game.Tap("OnConfirm_ButtonOk_Clicked", "wait 3");
            // After OK and three seconds the target is one of floor 3's monsters, and NowFloorNo
            // is saved as 3.
            Assert.Matches("ミノタウロス|ワイバーン|ガーゴイル", (string)game.Get("HomeManager#1.targetMonster.recRMONSTER.MonsterNm"));
            Assert.Equal("3|3", game.Sql("select NowFloorNo, MaxFloorNo from ESTATUS"));
        }
    }

    [Fact]
    public void DoorBattleCanBeEscapedAndWinningOpensTheNextFloor()
    {
        using (var game = Game.AtHome(Game.Chara(1, 100)))
        {
            Assert.Contains("txtDoor_title: 1Fのドアに挑戦します。", game.Tap("OnBattle_DoorButton_Clicked"));
            var door = game.Tap("OnConfirmButton_ManualBattle_Clicked", "wait 2");
            Assert.Contains("txtTarget: バトル中！\\nvs 1Fを護るバリア", door);
            // Hp is compared as a boxed long, so Equal passes only if the member is a long holding
            // 685.
            Assert.Equal(685L, game.Get("HomeManager#1.targetMonster.Hp"));
            Assert.Contains("txtBossTimer: ", door);

            game.Tap("OnAttackPanel_Clicked");
            var hit = (float)game.Get("HomeManager#1.objBattleControls.imgHpBar.fillAmount");
            Assert.True(hit < 1f);
            var animator = game.Get("HomeManager#1.objBattleControls.animeChara");
            var getAction = animator.GetType().GetMethod("GetInteger");
            // During the attack motion the animator's ActionKbn is 21, 22 or 23, and calling
            // OnExitAttackMotion directly resets it to 0.
            Assert.InRange((int)getAction.Invoke(animator, new object[] { "ActionKbn" }), 21, 23);
            game.Tap("HomeBattleCharacterManager#1.OnExitAttackMotion");
            Assert.Equal(0, getAction.Invoke(animator, new object[] { "ActionKbn" }));
            // Two seconds with no attacks let the barrier's bar refill above its value just after
            // the hit.
            game.Tap("wait 2");
            Assert.True((float)game.Get("HomeManager#1.objBattleControls.imgHpBar.fillAmount") > hit);

            Assert.Contains("txtNaiyo: Miaは\\nバリアからにげました。", game.Tap("OnBattle_EscapeButton_Clicked", "OnConfirm_ButtonYes_Clicked"));
            Assert.Contains("K_QUEST_5\ti\t1", game.Prefs());

            game.Tap("OnConfirm_ButtonOk_Clicked", "wait 3", "OnBattle_DoorButton_Clicked");
            Assert.Contains("txtSerif: バリアがやぶられた……！", game.Tap("OnConfirmButton_AutoBattle_Clicked", "wait 10"));
            // The win alone does not move the floor: both floor numbers stay 1 until the talk is
            // tapped through.
            Assert.Equal("1|1", game.Sql("select NowFloorNo, MaxFloorNo from ESTATUS"));
            Assert.Contains("txtNaiyo: 2Fにとうちゃくしました！", game.Tap("OnTalking_Clicked", "wait 2", "OnTalking_Clicked", "wait 2"));
            // After the talk, the current floor, the highest floor and the newest scenario code
            // are all 2.
            Assert.Equal("2|2|2", game.Sql("select NowFloorNo, MaxFloorNo, (select max(SenarioCd) from ESENARIO) from ESTATUS"));
            game.Tap("OnConfirm_ButtonOk_Clicked", "wait 4");
            Assert.Matches("コウモリ|ゴーレム|ガーゴイル", (string)game.Get("HomeManager#1.targetMonster.recRMONSTER.MonsterNm"));
        }

        // A second run at floor 4 with Atk 100000000 wins that door within 10 seconds, shows a
        // different line, and climbs to 5.
        using (var game = Game.AtHome("update ESTATUS set NowFloorNo = 4, MaxFloorNo = 4; " + Game.Chara(1, 100000000)))
        {
            Assert.Matches("vs あかい(ゴブリン|オーク)", game.Tap("wait 2"));
            game.Tap("OnBattle_DoorButton_Clicked");
            Assert.Contains("txtSerif: まだ上があるぞ……！", game.Tap("OnConfirmButton_AutoBattle_Clicked", "wait 10"));
            Assert.Contains("txtNaiyo: 5Fにとうちゃくしました！", game.Tap("OnTalking_Clicked", "wait 2", "OnTalking_Clicked", "wait 2"));
            Assert.Equal("5|5|5", game.Sql("select NowFloorNo, MaxFloorNo, (select max(SenarioCd) from ESENARIO) from ESTATUS"));
            game.Tap("OnConfirm_ButtonOk_Clicked", "wait 4");
            Assert.Matches("あかい(スケルトン|ゾンビ)", (string)game.Get("HomeManager#1.targetMonster.recRMONSTER.MonsterNm"));
        }
    }

    [Fact]
    public void SkippingThreeHoursCostsAnAppleAndTalliesTheBattle()
    {
        using (var game = Game.AtHome(Game.Chara()))
        {
            // The fresh status has no apples, so the skip is refused and OK changes neither Apple
            // nor Level.
            Assert.Contains("※魔法のリンゴが足りません。", game.Tap("OnBattle_SkipButton_Clicked"));
            game.Tap("OnConfirm_ButtonOk_Clicked");
            Assert.Equal("0|1", game.Sql("select Apple, Level from ESTATUS, ECHARA"));
        }
        // With one apple the skip runs: it reports three hours, spends the apple, raises money
        // above the starting 1000 to over 5000, and raises the level above 1.
        using (var game = Game.AtHome(Game.Chara() + "update ESTATUS set Apple = 1;"))
        {
            game.Tap("OnBattle_SkipButton_Clicked");
            var tally = game.Tap("OnConfirm_ButtonYes_Clicked", "wait 2");
            Assert.Contains("txtAt_Time: 3時間0分", tally);
            Assert.Matches("txtAt_MonsterCnt: \\d+匹", tally);
            Assert.Equal("0", game.Sql("select Apple from ESTATUS"));
            Assert.True(long.Parse(game.Sql("select Money from ESTATUS")) > 5000);
            Assert.NotEqual("1", game.Sql("select Level from ECHARA"));
            Assert.Contains("K_QUEST_4\ti\t1", game.Prefs());
            Assert.True((bool)game.Get("HomeManager#1.objSubWindow_AutoBattle.activeSelf"));
            game.Tap("OnInformation_AtBattleCloseButton_Clicked");
            Assert.False((bool)game.Get("HomeManager#1.objSubWindow_AutoBattle.activeSelf"));
        }

        // Floor 3's monsters (250 and 300 HP, Def 100) take a tenth off each hit also from a
        // character with no defence-down stone: Atk 250 then needs two hits for either, Atk 280
        // one for the first, so it beats more.
        var kills = new long[2];
        for (int i = 0; i < 2; i++)
        {
            using (var game = Game.AtHome(Game.Chara(1, 250 + 30 * i) + "update ESTATUS set Apple = 1, NowFloorNo = 3, MaxFloorNo = 3;"))
            {
                game.Tap("OnBattle_SkipButton_Clicked");
                var tally = game.Tap("OnConfirm_ButtonYes_Clicked", "wait 2");
                // The count is the first number after the monster-count label in the printed
                // tally.
                kills[i] = long.Parse(Regex.Match(tally, "txtAt_MonsterCnt: (\\d+)").Groups[1].Value);
            }
        }
        Assert.True(kills[0] < kills[1]);
    }

    [Fact]
    public void WinningTheLastDoorRollsTheEndingAndQuits()
    {
        using (var game = Game.AtHome("update ESTATUS set NowFloorNo = 99, MaxFloorNo = 99; " + Game.Chara(1, 100000000)))
        {
            game.Tap("OnBattle_DoorButton_Clicked");
            Assert.Contains("txtSerif: ついに……ひらかれるのか……。", game.Tap("OnConfirmButton_AutoBattle_Clicked", "wait 10"));
            // Tapping through the talk saves IsCleared as 1 while both floors stay 99, so no floor
            // 100 is opened.
            var roll = game.Tap("OnTalking_Clicked", "wait 3", "OnTalking_Clicked");
            Assert.Equal("1|99|99", game.Sql("select IsCleared, NowFloorNo, MaxFloorNo from ESTATUS"));
            roll += game.Tap("wait 12");
            Assert.Contains("txtRoll1: シュギョーのとう", roll);
            Assert.Contains("txtRoll2: Mia、ありがとう！", roll);
            // After 15 seconds of roll the final panel is still hidden, and it shows once the roll
            // reaches its end text 30 seconds later.
            Assert.False((bool)game.Get("EndingManager#1.objFinal.activeSelf"));
            Assert.Contains("txtRoll1: おわり", game.Tap("wait 30"));
            Assert.True((bool)game.Get("EndingManager#1.objFinal.activeSelf"));

            // The confirm window opens on demand, Cancel closes it, and OK quits the game and
            // saves a date pref as a string.
            game.Tap("EndingManager#1.ShowConfirmWindow");
            Assert.True((bool)game.Get("EndingManager#1.objConfirm.activeSelf"));
            game.Tap("OnConfirm_CancelButton_Clicked");
            Assert.False((bool)game.Get("EndingManager#1.objConfirm.activeSelf"));
            game.Tap("EndingManager#1.ShowConfirmWindow", "OnConfirm_OkButton_Clicked");
            Assert.False(game.Running);
            Assert.Contains("OpenTheDoor1_date\ts\t", game.Prefs());
        }
    }
}
