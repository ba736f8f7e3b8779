/*
 * Drives a new game from the title into the home scene, then checks the narration shown and the
 * character's first line after the talk is tapped.
 */
using Xunit;

public class HomeSceneTests
{
    [Fact]
    public void HomeOnANewSaveShowsTheOpeningTalk()
    {
        using (var game = new Game())
        {
            var shown = game.Tap("ChangeSceneMain scnTitle scnHome", "wait 2");
            Assert.Contains("txtJimaku: ここはシュギョーのとう。", shown);
            Assert.DoesNotContain("Exception", shown);

            Assert.Contains("txtSerif: うーん……ここはどこ？", game.Tap("OnTalking_Clicked", "wait 2"));
        }
    }
}
