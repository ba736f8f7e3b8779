/*
 * Covers the offline battle tally on return, the case where the current time cannot be got, the
 * reward ad and its cooldown, the option settings and how they are saved, quitting with the back
 * key, and clearing all data. Preference entries are passed as lines of key, type tag and value
 * separated by tabs. SavedDate builds the entry that holds the last play time. Several cases start
 * a second Game on the same DataPath to check what the first one wrote.
 */
using System;
using System.IO;
using Xunit;

public class OfflineAdsOptionsTests
{
    private static string SavedDate(TimeSpan ago)
    {
        // Takes UTC plus nine hours, subtracts the time away, and writes the result as a string
        // entry in the yyyy-MM-dd-HH-mm-ss form.
        return "OpenTheDoor1_date\ts\t" + DateTime.UtcNow.AddHours(9).Subtract(ago).ToString("yyyy-MM-dd-HH-mm-ss");
    }

    [Fact]
    public void TimeAwayIsTalliedInMinutesWhenTheTimeIsKnown()
    {
        // After two hours away, the home scene shows the time, the monsters beaten, more money
        // than before and a level above 1. It also replaces the saved date entry.
        var twoHours = SavedDate(TimeSpan.FromHours(2));
        using (var game = Game.AtHome(Game.Chara(), twoHours))
        {
            var tally = game.Tap("wait 3");
            Assert.Contains("txtAt_Time: 2時間0分", tally);
            Assert.Matches("txtAt_MonsterCnt: \\d+匹", tally);
            Assert.True(long.Parse(game.Sql("select Money from ESTATUS")) > 5000);
            Assert.NotEqual("1", game.Sql("select Level from ECHARA"));
            Assert.True((bool)game.Get("HomeManager#1.objCommonControls.objInfo_AutoBattle.activeSelf"));
            Assert.DoesNotContain(twoHours, game.Prefs());

            // Tapping the info button opens the auto-battle window and sets the integer K_QUEST_8
            // to 1.
            game.Tap("OnInformation_AutoBattleButton_Clicked");
            Assert.True((bool)game.Get("HomeManager#1.objSubWindow_AutoBattle.activeSelf"));
            Assert.Contains("K_QUEST_8\ti\t1", game.Prefs());
        }

        // Four minutes away is too short, so nothing is tallied, the info button refuses a press
        // and the saved date entry is left as it was.
        var fourMinutes = SavedDate(TimeSpan.FromMinutes(4));
        using (var game = Game.AtHome(Game.Chara(), fourMinutes))
        {
            Assert.DoesNotContain("txtAt_Time", game.Tap("wait 3"));
            Assert.Contains("objInfo_AutoBattle: cannot be pressed", game.Tap("OnInformation_AutoBattleButton_Clicked"));
            Assert.Contains(fourMinutes, game.Prefs());
            Assert.DoesNotContain("K_QUEST_8", game.Prefs());
        }
    }

    [Fact]
    public void WithoutTheTimeServiceNothingIsTallied()
    {
        var data = Game.Save("update ESTATUS set StoryNo = 1, CharaName = 'Mia'; " + Game.Chara(), SavedDate(TimeSpan.FromHours(2)));
        // With false passed to the game, a message says the current date cannot be got. Nothing is
        // tallied, so money 1000 and level 1 stay unchanged.
        using (var game = new Game(data, false))
        {
            var shown = game.Tap("ChangeSceneMain scnTitle scnHome", "wait 3");
            Assert.Contains("txtNaiyo: 現在の日時を取得できないため、", shown);
            Assert.DoesNotContain("txtAt_Time", shown);
            Assert.Equal("1000|1", game.Sql("select Money, Level from ESTATUS, ECHARA"));
        }
    }

    [Fact]
    public void RewardAdGivesAnAppleAfterItsCooldown()
    {
        using (var game = Game.AtHome())
        {
            Assert.True((bool)game.Get("HomeManager#1.objCommonControls.objInfo_Ads.activeSelf"));
            // Watching the rewarded video gives one apple, stores the ad date entry and hides the
            // ad button.
            Assert.Contains("視聴しますか？", game.Tap("ReadyAds"));
            var shown = game.Tap("OnConfirm_ButtonYes_Clicked");
            Assert.Contains("Ad shown: rewardedVideo", shown);
            Assert.Contains("txtApple: 1", shown);
            Assert.Equal("1", game.Sql("select Apple from ESTATUS"));
            Assert.Contains("OpenTheDoor1_date_ads\ts\t", game.Prefs());
            Assert.False((bool)game.Get("HomeManager#1.objCommonControls.objInfo_Ads.activeSelf"));
        }

        // This entry uses local time, unlike SavedDate, and marks an ad as watched five minutes
        // ago.
        var recent = "OpenTheDoor1_date_ads\ts\t" + DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd-HH-mm-ss");
        // Within the cooldown the ad button is hidden and refuses a press, so no apple is given.
        using (var game = Game.AtHome("update ESTATUS set IsSkipAd = 1;", recent))
        {
            Assert.False((bool)game.Get("HomeManager#1.objCommonControls.objInfo_Ads.activeSelf"));
            Assert.Contains("objInfo_Ads: cannot be pressed", game.Tap("ReadyAds"));
            Assert.Equal("0", game.Sql("select Apple from ESTATUS"));
        }
        // With IsSkipAd set and no earlier ad, the apple is granted at once without any video.
        using (var game = Game.AtHome("update ESTATUS set IsSkipAd = 1;"))
        {
            var shown = game.Tap("ReadyAds");
            Assert.DoesNotContain("Ad shown", shown);
            Assert.Contains("txtNaiyo: 魔法のリンゴ１個を入手しました。", shown);
            Assert.Equal("1", game.Sql("select Apple from ESTATUS"));
        }
    }

    [Fact]
    public void OptionsSetVolumesAndEffectsAndAreReadBackOnTheNextStart()
    {
        string data;
        using (var game = Game.AtHome())
        {
            data = game.DataPath;
            // Each slider value takes effect only through its change handler. The BGM volume goes
            // to the BGM source and the effect volume to the effect source.
            game.Tap("OnOptionButton_Clicked", "Slider#1.set_value 0.3", "OnOptionSlider_BgmVolumeChanged", "Slider#2.set_value 0.2", "OnOptionSlider_EffectVolumeChanged");
            Assert.Equal(0.3f, game.Get("BgmManager#1.soundObj.volume"));
            Assert.Equal(0.2f, game.Get("EffectManager#1.defaultSource.volume"));
            game.Tap("Toggle#1.set_isOn true", "OnOptionToggle_EffectChanged true");
            Assert.True((bool)game.Get("CommonManager#1.IsSkipEffect"));
            Assert.Contains("OpenURL: http://localhost/company", game.Tap("OnOption_HpButtonClicked"));

            // Closing the options frame writes both volumes to ESTATUS and stores the effect
            // toggle as a preference entry.
            game.Tap("OnFrameCloseButton_Clicked");
            Assert.Equal("0.3|0.2", game.Sql("select BgmVolume, SeVolume from ESTATUS"));
            Assert.Contains("OpenTheDoor1_option_effect\ti\t1", game.Prefs());
        }

        // A new start on the same data reads the volume and the effect flag back before the home
        // scene is entered.
        using (var game = new Game(data))
        {
            Assert.Equal(0.3f, game.Get("BgmManager#1.soundObj.volume"));
            Assert.True((bool)game.Get("CommonManager#1.IsSkipEffect"));
            game.Tap("ChangeSceneMain scnTitle scnHome", "wait 2", "OnOptionButton_Clicked");
            Assert.Equal(0.2f, game.Get("HomeManager#1.objOptionControls.slEffect.value"));
            // Quitting straight from the options frame still saves the changed volumes to ESTATUS.
            game.Tap("Slider#1.set_value 0.1", "OnOptionSlider_BgmVolumeChanged", "Slider#2.set_value 0.9", "OnOptionSlider_EffectVolumeChanged");
            Assert.Contains("txtNaiyo: ゲームをおわりますか？", game.Tap("OnOption_QuitButtonClicked"));
            game.Tap("OnConfirm_ButtonYes_Clicked");
            Assert.False(game.Running);
            Assert.Equal("0.1|0.9", game.Sql("select BgmVolume, SeVolume from ESTATUS"));
        }
    }

    [Fact]
    public void BackKeyAsksAndQuittingSavesTheDateOnce()
    {
        using (var game = Game.AtHome())
        {
            // Escape asks for confirmation, and No keeps the game running.
            Assert.Contains("txtNaiyo: ゲームをおわりますか？", game.Tap("key Escape"));
            game.Tap("OnConfirm_ButtonNo_Clicked");
            // A frame in which the character attacks skips the key check.
            for (int i = 0; i < 5 && !(bool)game.Get("HomeManager#1.objConfirmControls.objMain.activeSelf"); i++)
            {
                game.Tap("key Escape");
            }
            // Quitting stops the game without printing "Saved", yet it writes the date entry in
            // the yyyy-MM-dd-HH-mm-ss form.
            var quit = game.Tap("OnConfirm_ButtonYes_Clicked");
            Assert.False(game.Running);
            Assert.DoesNotContain("Saved", quit);
            Assert.Matches("OpenTheDoor1_date\ts\t\\d{4}-\\d{2}-\\d{2}-\\d{2}-\\d{2}-\\d{2}", game.Prefs());
        }

        using (var game = new Game())
        {
            // A new game quit right after the home scene writes no date entry.
            game.Tap("ChangeSceneMain scnTitle scnHome", "key Escape", "OnConfirm_ButtonYes_Clicked");
            Assert.False(game.Running);
            Assert.DoesNotContain("OpenTheDoor1_date", game.Prefs());
        }
    }

    [Fact]
    public void ClearAllDataStartsANewGame()
    {
        string data;
        // ClearAllData stops the game, drops every table and removes the quest preference entry.
        using (var game = Game.AtHome("update ESTATUS set Money = 5000;", "K_QUEST_1\ti\t3"))
        {
            data = game.DataPath;
            game.Tap("ClearAllData");
            Assert.False(game.Running);
            Assert.Equal("", game.Sql("select name from sqlite_master where type = 'table'"));
            Assert.DoesNotContain("K_QUEST_1", game.Prefs());
        }

        // Starting again on the same data begins a new story with 1000 money and story number 0.
        using (var game = new Game(data))
        {
            Assert.Contains("txtJimaku: ここはシュギョーのとう。", game.Tap("ChangeSceneMain scnTitle scnHome", "wait 2"));
            Assert.Equal("1000|0", game.Sql("select Money, StoryNo from ESTATUS"));
        }
    }
}
