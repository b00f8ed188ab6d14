/*
 * Checks the help overlay in its tutorial and browsing modes by sending player commands through
 * Game.Run and reading captions, button states and the hand's pose by object name. The tutorial
 * tests rely on Help's static flags and on frame waits long enough for each next step to appear.
 * The browsing test depends on the order of the scene's help entries and on entries for closed
 * panels being passed over. The last test builds a bare overlay by hand.
 */
using UnityEngine;
using Xunit;

/// <summary>The tutorial's steps and the help overlay's browsing.</summary>
public class HelpTests
{
    [Fact]
    public void TutorialStepsFollowEachOtherAndCloseOnlyOnTheirOwnAction()
    {
        // Without tutorialCompleted the overlay opens in tutorial mode on its first step, which
        // only its own action may close.
        Game.Clamped();
        // Opening the knife menu does not close the "On/Off engine" step.
        Game.Run("click chkSelectKnife", "click chkSelectKnife");
        Assert.False(Help.TutorialSelectKnifeCompleted);
        Assert.Equal("On/Off engine", Game.Text("lblHelpCaption"));

        // Starting the engine completes the first step and hides the overlay; the next step shows
        // after the 500-frame wait, with the camera at CameraPosition2.
        Game.Run("click chkStartStop");
        Assert.False(Help.IsShown);
        Game.Run("frames 500");
        Assert.Equal("Select knife menu", Game.Text("lblHelpCaption"));
        Game.Near(Game.Position("CameraPosition2"), Game.Position("MainCamera"));
        Game.Run("click chkSelectKnife", "frames 130");
        Assert.Equal("Select knife tip", Game.Text("lblHelpCaption"));
        Game.Run("click chkKnifeType1", "frames 150");
        Assert.Equal("Select knife width", Game.Text("lblHelpCaption"));
        Game.Run("click chkKnifeWidth2", "frames 150");
        Assert.Equal("Joystick", Game.Text("lblHelpCaption"));
        Assert.True(Lathe.MotorOn);
        // An offset of (0, 30) reads as Up, and holding it for one frame is enough to hide the
        // Joystick step.
        Game.Run("press Joystick 0 30", "frames 1");
        Assert.False(Help.IsShown);
        Game.Run("frames 100", "release Joystick", "frames 121");
        Assert.Equal("Return to products", Game.Text("lblHelpCaption"));
        Game.Run("click btnBack");
        Assert.True(Help.TutorialBackToProductsCompleted);
        Assert.False(Help.IsShown);
    }

    [Fact]
    public void SkippingAsksFirstAndIsRememberedInANewRun()
    {
        Game.Clamped();
        Game.Run("click btnSkip");
        Assert.False(Help.IsShown);
        Assert.Equal("Do you really want to skip tutorial?", Game.Text("lblMessageText"));
        Game.Run("click btnNo");
        Assert.Equal("On/Off engine", Game.Text("lblHelpCaption"));
        Assert.True(Help.IsShown && !MessageWindow.IsShown);

        Game.Run("click btnSkip", "click btnYes");
        Assert.False(Help.IsShown || MessageWindow.IsShown);

        // The new run keeps the save, so 900 frames pass without the tutorial coming back.
        Game.NewRun("LatheScene");
        Game.Run("frames 900");
        Assert.True(SaveStruct.Data.TutorialCompleted);
        Assert.False(Help.IsShown);
    }

    [Fact]
    public void BrowsingWalksTheShownControlsAndWrapsAround()
    {
        Game.Clamped(tutorialCompleted: true);
        Game.Run("click chkHelp");
        Assert.False(Help.IsTutorialMode);
        Assert.True(Game.Find("btnNext").activeSelf && !Game.Find("btnSkip").activeSelf);
        Assert.Equal("Select knife menu", Game.Text("lblHelpCaption"));

        // The knife panel is closed, so its two entries are passed over.
        Game.Run("click btnNext");
        Assert.Equal("Switch workpiece sides", Game.Text("lblHelpCaption"));
        Game.Near(Game.Position("btnSwitchSides"), Game.Position("Hand"));
        // From the first entry Prev wraps to the last, Automatic movement, whose hand is turned
        // 180 degrees about z; Next wraps back to the first.
        Game.Run("click btnPrev", "click btnPrev");
        Assert.Equal("Automatic movement", Game.Text("lblHelpCaption"));
        Assert.Equal(180, Game.Find("Hand").transform.eulerAngles.z, 1);
        Game.Run("click btnNext");
        Assert.Equal("Select knife menu", Game.Text("lblHelpCaption"));
        Assert.Equal(0, Game.Find("Hand").transform.eulerAngles.z, 1);

        Game.Run("click chkHelp");
        Assert.False(Help.IsShown);
    }

    [Fact]
    public void ProductHelpShowsItsOwnEntries()
    {
        // The overlay stays inactive until all its fields are set, because activating it makes
        // Help read them.
        Game.Load("Empty");
        var overlay = new GameObject("Help");
        overlay.SetActive(false);
        Help help = overlay.AddComponent<Help>();
        help.type = Help.Type.Product;
        help.lblCaption = overlay.AddComponent<UILabel>();
        help.lblMessage = new GameObject("Message").AddComponent<UILabel>();
        help.btnPrev = new GameObject("Prev");
        help.btnNext = new GameObject("Next");
        help.btnSkip = new GameObject("Skip");
        help.hand = new GameObject("Hand");
        help.targets = new GameObject[11];
        for (int i = 0; i < 11; i++) help.targets[i] = new GameObject("Target" + i);

        overlay.SetActive(true);
        Assert.Equal("Select Workpiece", help.lblCaption.text);
        // Showing a tutorial type switches to tutorial mode, points the hand at targets[10] and
        // closes only on a Hide of that same type.
        help.Show(Help.TutorialType.UnlockProduct);
        Assert.Equal("Unlock product", help.lblCaption.text);
        Assert.True(Help.IsTutorialMode && help.btnSkip.activeSelf && !help.btnNext.activeSelf);
        Game.Near(help.targets[10].transform.position, help.hand.transform.position);
        Assert.False(help.Hide(Help.TutorialType.Play));
        Assert.True(help.Hide(Help.TutorialType.UnlockProduct));
    }
}
