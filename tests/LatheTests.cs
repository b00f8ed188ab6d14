/*
 * Runs the lathe scene's jobs as a player would, through Game.Run commands for clicks, keys,
 * joystick presses, slider values and frame counts, then checks table positions, labels, sounds
 * and the static flags of Lathe, Help, Handle and Joystick. Frames stand for time at 60 per
 * second, as the scene's frame-time label shows, so a table driven at the starting slider speed of
 * 0.3 moves 0.3 × frames / 60. Tests needing a clamped workpiece start from Game.Clamped; the
 * others load LatheScene and wait out the clamping. The theme test swaps the process-wide default
 * web proxy and restores it.
 */
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The lathe scene's jobs, run through the player's commands.</summary>
public class LatheTests
{
    [Fact]
    public void SceneStartClampsTheWorkpieceAndShowsTheFirstTutorialStep()
    {
        Game.Load("LatheScene");
        // At frame 200 the workpiece is not yet grabbed and the start button is off; by frame 900
        // it is clamped and the controls are live.
        Game.Run("frames 200");
        Assert.False(Horse.Grabbed);
        Assert.False(Game.Enabled("chkStartStop"));

        Game.Run("frames 700");
        Assert.True(Horse.Grabbed);
        Assert.True(Handle.Closed);
        Assert.True(Game.Enabled("chkStartStop") && Game.Enabled("Joystick") && Game.Enabled("btnSwitchSides"));
        Assert.Equal("On/Off engine", Game.Text("lblHelpCaption"));
        Assert.True(Help.IsTutorialMode);
        // The one GUI label is the frame time: 1000 / 60 ≈ 16.7 ms.
        Assert.Equal("16.7 ms (60 fps)", Assert.Single(GUI.labels));
    }

    [Fact]
    public void MotorRunsOnlyWhenClampedAndLocksButtonsWhileRunning()
    {
        Game.Load("LatheScene");
        Game.Run("click SwitchOn", "frames 1");
        Assert.False(Lathe.MotorOn);

        // Once clamped, SwitchOff then the start checkbox turns the motor on, and a single frame
        // then turns the workpiece.
        Game.Run("frames 900", "click SwitchOff", "click chkStartStop");
        Assert.True(Lathe.MotorOn);
        Assert.True(Game.Get<Sounds>("Sounds").latheStart.isPlaying);
        Assert.False(Game.Enabled("btnSwitchSides") || Game.Enabled("chkHelp"));
        Quaternion before = Game.Find("Workpiece").transform.rotation;
        Game.Run("frames 1");
        Assert.NotEqual(before.eulerAngles, Game.Find("Workpiece").transform.rotation.eulerAngles);

        // Stopping plays the stop sound and frees the side switch that the running motor locked.
        Game.Run("click SwitchOff");
        Assert.False(Lathe.MotorOn);
        Assert.True(Game.Get<Sounds>("Sounds").latheStop.isPlaying);
        Assert.True(Game.Enabled("btnSwitchSides"));
    }

    [Fact]
    public void ArrowKeysMoveTheTableWithinItsTravelLimits()
    {
        Game.Clamped(tutorialCompleted: true);
        Vector3 middle = Game.Position("LatheTableMiddle"), bottom = Game.Position("LatheTableBottom");
        string label = Game.Text("lblKnifePosition");
        // 60 frames at 0.3 per second move each table 0.3: UpArrow drives the middle table along
        // +z, LeftArrow the bottom table along −x.
        Game.Run("key UpArrow", "frames 60", "keyup UpArrow", "key LeftArrow", "frames 60", "keyup LeftArrow");
        Assert.Equal(0.3f, Game.Position("LatheTableMiddle").z - middle.z, 3);
        Assert.Equal(-0.3f, Game.Position("LatheTableBottom").x - bottom.x, 3);
        Assert.NotEqual(label, Game.Text("lblKnifePosition"));
        // The hydraulic sound plays just after the moves and has stopped one frame later.
        Assert.True(Game.Get<Sounds>("Sounds").latheHydraulic.isPlaying);
        Game.Run("frames 1");
        Assert.False(Game.Get<Sounds>("Sounds").latheHydraulic.isPlaying);

        // Handle 2 drives the top table alone, at most 0.75 from the middle one.
        Game.Run("click chkHorzHandle2", "key RightArrow", "frames 400", "keyup RightArrow");
        // The bottom table is where LeftArrow left it, so handle 2 moved the top table only; 400
        // frames would be 2 units, so the top table stopped at its limit.
        Assert.Equal(bottom.x - 0.3f, Game.Position("LatheTableBottom").x, 3);
        float offset = Game.Position("LatheTableTop").x - Game.Position("LatheTableMiddle").x;
        Assert.InRange(offset, 0.7f, 0.75f);
        // The middle table goes at most 0.72 forward of the bottom one.
        Game.Run("key UpArrow", "frames 200", "keyup UpArrow");
        Assert.InRange(Game.Position("LatheTableMiddle").z - Game.Position("LatheTableBottom").z, 0.7f, 0.72f);
    }

    [Fact]
    public void SlidersSetTheSpeedAndTheLabelTogglesUnits()
    {
        Game.Clamped(tutorialCompleted: true);
        float z = Game.Position("LatheTableMiddle").z;
        // At slider 0.6, 30 frames give 0.6 × 30 / 60 = 0.3, and the label shows the value to two
        // decimals.
        Game.Run("set sliderVertical 0.6", "key UpArrow", "frames 30", "keyup UpArrow");
        Assert.Equal(0.3f, Game.Position("LatheTableMiddle").z - z, 3);
        Assert.Equal("0.60", Game.Text("lblVertical"));
        // A new scene's sliders send their starting value.
        Game.Clamped(tutorialCompleted: true);
        z = Game.Position("LatheTableMiddle").z;
        Game.Run("key UpArrow", "frames 30", "keyup UpArrow");
        // At the starting 0.3 the same 30 frames give 0.3 × 30 / 60 = 0.15.
        Assert.Equal(0.15f, Game.Position("LatheTableMiddle").z - z, 3);
        Assert.Equal("0.30", Game.Text("lblVertical"));

        Assert.EndsWith("MM", Game.Text("lblKnifePosition"));
        // Each click toggles the units: 201.25 mm / 25.4 ≈ 7.92 in.
        Game.Run("click lblKnifePosition");
        Assert.EndsWith("IN", Game.Text("lblKnifePosition"));
        Assert.StartsWith("L: 7.92 IN", Game.Text("lblKnifePosition"));
        Game.Run("click lblKnifePosition");
        Assert.StartsWith("L: 201.25 MM", Game.Text("lblKnifePosition"));
    }

    [Fact]
    public void KnifeCutsTheSpinningWorkpieceToItsDepthAtCappedSpeed()
    {
        Game.Clamped(tutorialCompleted: true);
        Game.Run("click chkStartStop", "key UpArrow");
        // Chips show in the wood's colour when the knife first touches the workpiece.
        ParticleSystem chips = Game.Get<ParticleSystem>("Parings");
        int frames = 0;
        while (!chips.enableEmission && frames++ < 90) Game.Run("frames 1");
        // With the table approaching at 0.3 per second, chips start after 55 to 65 frames, about a
        // second, coloured as workpiece 0's material.
        Assert.InRange(frames, 55, 65);
        Assert.Equal(SaveStruct.GetCurrentLevelWorkpieceData(0).MaterialColor, chips.startColor);
        Game.Run("frames 30");
        Assert.True(Lathe.CuttingMovementSpeedOn);
        float z = Game.Position("LatheTableMiddle").z;
        Game.Run("frames 30", "keyup UpArrow");
        // Cutting caps the approach: 30 frames move only 0.015, that is 0.03 per second, a tenth
        // of the slider's 0.3.
        Assert.Equal(0.015f, Game.Position("LatheTableMiddle").z - z, 3);

        // The rings under the knife's tip, and only those, are cut to 0.03 inside its face.
        float face = -(Game.Position("Knives").z + 0.11f) - 0.03f;
        int cut = 0;
        for (int piece = 0; piece < 6; piece++)
            foreach (var ring in Game.Get<WorkpieceSegment>("Piece" + piece).GetSaveData())
            {
                // Ring k sits at the piece's x + 0.1575 − 0.0315·k; as 0.1575 = 5 × 0.0315, ring 5
                // is at the piece's centre and rings 0 to 10 span it, and every cut ring must lie
                // within 0.055 of x = 0.3.
                float x = Game.Position("Piece" + piece).x + 0.1575f - 0.0315f * ring.Key;
                Assert.InRange(x, 0.245f, 0.355f);
                Assert.Equal(face, ring.Value, 2);
                cut++;
            }
        Assert.Equal(4, cut);

        // Once the knife has passed along the whole of Piece1, the thinner piece no longer touches it.
        Game.Run("key RightArrow", "frames 660", "keyup RightArrow", "key LeftArrow", "frames 300", "keyup LeftArrow");
        Assert.Equal(11, Game.Get<WorkpieceSegment>("Piece1").GetSaveData().Count);
        // The flag is cleared by hand; with nothing touching, 30 frames do not set it again.
        Lathe.CuttingMovementSpeedOn = false;
        Game.Run("frames 30");
        Assert.False(Lathe.CuttingMovementSpeedOn);
    }

    [Fact]
    public void NoCutWithTheMotorOffOrWhileBackingOff()
    {
        Game.Clamped(tutorialCompleted: true);
        // The table reaches the workpiece within 90 frames while the motor is off and is backing
        // off when the motor starts, so no ring is cut.
        Game.Run("key UpArrow", "frames 90", "keyup UpArrow", "key DownArrow", "frames 1", "click chkStartStop", "frames 30");
        Assert.Empty(Game.Get<WorkpieceSegment>("Piece1").GetSaveData());
        Assert.False(Lathe.CuttingMovementSpeedOn);
    }

    [Fact]
    public void KnifeTypeAndWidthWaitForTheTableToBackOff()
    {
        Game.Clamped(tutorialCompleted: true);
        // A knife type chosen while the table is 10 frames in is only requested; 15 frames later
        // the table has backed off and the swap is done.
        Game.Run("key UpArrow", "frames 10", "keyup UpArrow", "click chkSelectKnife", "click chkKnifeType2");
        Assert.True(Lathe.ChangingKnifeRequest);
        Assert.False(Game.Find("Knife2").activeSelf);
        Game.Run("frames 15");
        Assert.False(Lathe.ChangingKnifeRequest);
        Assert.True(Game.Find("Knife2").activeSelf && !Game.Find("Knife0").activeSelf);
        Assert.Equal("Knife2", Game.Get<UISprite>("KnifeImage").spriteName);
        // The holder's scale follows the width: 0.55 at the start, 0.4 for width 0, 0.7 for width
        // 2.
        Game.Near(Vector3.one * 0.55f, Game.Find("KnifeHolder2").transform.localScale);

        Game.Run("click chkKnifeWidth0", "frames 2");
        Game.Near(Vector3.one * 0.4f, Game.Find("KnifeHolder2").transform.localScale);
        Assert.False(Game.Get<UICheckbox>("chkKnifeWidth1").isChecked);
        // Only checking another member of a radio group unchecks one.
        Game.Run("set chkKnifeWidth0 false");
        Assert.True(Game.Get<UICheckbox>("chkKnifeWidth0").isChecked);
        Game.Run("click chkKnifeWidth0");
        Assert.True(Game.Get<UICheckbox>("chkKnifeWidth0").isChecked);
        Game.Run("click chkKnifeWidth2", "frames 2");
        Game.Near(Vector3.one * 0.7f, Game.Find("KnifeHolder2").transform.localScale);
    }

    [Fact]
    public void SwitchSidesTurnsTheWorkpieceAndWaitsForTheReclamp()
    {
        Game.Clamped(tutorialCompleted: true);
        // Switching sides unclamps, locks the start button and turns workpiece and collider half a
        // turn about y, which puts Piece0 at x = −0.75; 600 frames later it is clamped again.
        Game.Run("click btnSwitchSides", "frames 2");
        Assert.False(Game.Enabled("chkStartStop"));
        Assert.False(Handle.Closed);
        Assert.Equal(180, Game.Find("Workpiece").transform.eulerAngles.y, 1);
        Assert.Equal(180, Game.Find("WorkpieceCollider").transform.eulerAngles.y, 1);
        Assert.Equal(-0.75f, Game.Position("Piece0").x, 3);

        Game.Run("frames 600");
        Assert.True(Handle.Closed);
        Assert.True(Game.Enabled("chkStartStop") && Game.Enabled("btnSwitchSides"));
    }

    [Fact]
    public void BackAsksToSaveCancelStaysNoLeavesYesSavesAndLeaves()
    {
        Game.Clamped(tutorialCompleted: true);
        // Back with the motor running stops it and asks to save; Cancel leaves the scene as it
        // was.
        Game.Run("click chkStartStop", "click btnBack");
        Assert.False(Lathe.MotorOn);
        Assert.Equal("Save workpiece", Game.Text("lblMessageCaption"));
        Game.Run("click btnCancel", "frames 1");
        Assert.Equal("LatheScene", SceneManager.GetActiveScene().name);
        Assert.False(MessageWindow.IsShown);

        // No leaves without saving, so the level's data stays empty; in the next block Escape then
        // Yes saves before leaving.
        Game.Run("click chkStartStop", "key UpArrow", "frames 120", "keyup UpArrow", "click btnBack", "click btnNo");
        Assert.Equal("SelectLevelScene", SceneManager.GetActiveScene().name);
        Assert.Empty(SaveStruct.GetCurrentLevelWorkpieceData(0).Data);

        Game.Clamped(tutorialCompleted: true);
        Game.Run("click chkStartStop", "key UpArrow", "frames 120", "keyup UpArrow", "key Escape", "frames 1", "keyup Escape", "click btnYes");
        Assert.Equal("SelectLevelScene", SceneManager.GetActiveScene().name);
        Assert.Equal(2, SaveStruct.GetCurrentLevelWorkpieceData(0).Data[1].Count);
    }

    [Fact]
    public void ThemeFromTheSaveIsAppliedAndAChangeAsksForAVideo()
    {
        Game.Load("LatheScene");
        SaveStruct.Data.LatheTheme = "Ice";
        // Reloading with the same save applies its Ice theme; Resources.Load hands out one object
        // per path, so Assert.Same can compare the textures.
        Game.Load("LatheScene", newSaveFolder: false);
        Game.Run("frames 2");
        Material[] materials = Game.Get<Renderer>("Lathe").sharedMaterials;
        Assert.Same(Resources.Load("Models/Lathe/Themes/Ice/General"), materials[2].mainTexture);
        Assert.Same(Resources.Load("Models/Lathe/Themes/Ice/Handle"), materials[0].mainTexture);
        Assert.False(MessageWindow.IsShown);

        Game.Run("set cmbLatheTheme Rusty");
        Assert.Equal("Change theme", Game.Text("lblMessageCaption"));
        // The internet check goes through a proxy on this machine: first one that answers 200.
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        try
        {
            // Game.Serve's address, answering 200 OK, acts as the proxy, so the internet check
            // succeeds.
            WebRequest.DefaultWebProxy = new WebProxy(Game.Serve("200 OK"));
            Game.Run("click btnYes");
            // The window hid before the answer, which shows the next message. The ad stand-in
            // answers Skipped: no reward, and the list is usable again.
            Assert.True(MessageWindow.IsShown);
            Assert.StartsWith("You need to watch ads", Game.Text("lblMessageText"));
            Assert.True(Game.Get<UIPopupList>("cmbLatheTheme").enabled);
            Assert.Equal("Ice", SaveStruct.Data.LatheTheme);

            // Port 1 on the loopback address is expected to answer nothing, so the check fails.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1/");
            Game.Run("click btnOk", "set cmbLatheTheme Lava", "click btnYes");
            Assert.Equal("Check internet connection!", Game.Text("lblMessageText"));
        }
        finally
        {
            // DefaultWebProxy is process-wide, so it is put back even when an assertion fails.
            WebRequest.DefaultWebProxy = proxy;
        }
    }

    [Fact]
    public void AutomaticMovementKeepsTheJoystickDirectionAfterRelease()
    {
        Game.Clamped(tutorialCompleted: true);
        float z = Game.Position("LatheTableMiddle").z;
        // The table moves only while held: 10 frames × 0.3 / 60 = 0.05, and the 10 frames after
        // release add nothing.
        Game.Run("press Joystick 0 30", "frames 10", "release Joystick", "frames 10");
        Assert.Equal(0.05f, Game.Position("LatheTableMiddle").z - z, 3);

        // With automatic movement on, the direction is kept after release: 20 frames add 0.1,
        // giving 0.15.
        Game.Run("click chkAutoMovement", "press Joystick 0 30", "release Joystick", "frames 20");
        Assert.Equal(0.15f, Game.Position("LatheTableMiddle").z - z, 3);
        // A second press and release stops the kept movement and clears the direction.
        Game.Run("press Joystick 0 30", "release Joystick", "frames 20");
        Assert.Equal(Enum.Direction.None, Joystick.KeyCode);
        Assert.Equal(0.15f, Game.Position("LatheTableMiddle").z - z, 2);
        // Turning automatic movement off ends the kept movement.
        Game.Run("press Joystick 0 30", "release Joystick", "click chkAutoMovement", "frames 20");
        Assert.Equal(Enum.Direction.None, Joystick.KeyCode);
        Assert.Equal(0.15f, Game.Position("LatheTableMiddle").z - z, 2);
    }

    [Fact]
    public void JoystickReadsEightSectorsAroundItsCentre()
    {
        Game.Load("LatheScene");
        Game.Run("frames 900");
        // Offsets are x then y from the centre, and diagonals combine two direction flags.
        var expected = new[] {
            ("30 0", Enum.Direction.Right), ("30 30", Enum.Direction.Up | Enum.Direction.Right), ("0 30", Enum.Direction.Up),
            ("-30 30", Enum.Direction.Up | Enum.Direction.Left), ("-30 0", Enum.Direction.Left), ("-30 -30", Enum.Direction.Down | Enum.Direction.Left),
            ("0 -30", Enum.Direction.Down), ("30 -30", Enum.Direction.Down | Enum.Direction.Right) };
        foreach (var (offset, direction) in expected)
        {
            Game.Run("press Joystick " + offset);
            Assert.Equal(direction, Joystick.KeyCode);
            Game.Run("release Joystick");
        }
        Assert.Equal(Enum.Direction.None, Joystick.KeyCode);
        // The release reaches the joystick though it was disabled while held.
        Assert.Contains("Joystick is disabled", Game.Run("press Joystick 0 30", "click btnSwitchSides", "release Joystick", "press Joystick 0 30"));
        Assert.Equal(Enum.Direction.None, Joystick.KeyCode);
    }
}
