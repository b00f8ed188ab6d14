/*
 * Checks that lathe cuts are saved per workpiece and segment, rebuilt as mesh radii in a new run,
 * copied deeply, pasted and reset, and that a save unlocks the next level only once every
 * workpiece holds cuts. Cut plays a short cutting session through clicks and keys and returns what
 * was saved for segment 1 of workpiece 0, which the first two tests use as their starting state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The workpiece's saved cuts and the save file's rules.</summary>
public class WorkpieceTests
{
    static Dictionary<int, float> Cut()
    {
        Game.Clamped(tutorialCompleted: true);
        // Holds the up arrow for 120 frames with the lathe running, then leaves through the back
        // and yes buttons, which saves the cuts.
        Game.Run("click chkStartStop", "key UpArrow", "frames 120", "keyup UpArrow", "click btnBack", "click btnYes");
        return SaveStruct.GetCurrentLevelWorkpieceData(0).Data[1];
    }

    /// <summary>The smallest distance of a piece's vertices from its axis.</summary>
    static float Radius(string piece)
    {
        // Vertices on the axis itself are skipped, since they would always give a minimum of 0.
        return Game.Get<MeshFilter>(piece).mesh.vertices.Where(v => v.x != 0 || v.z != 0).Min(v => new Vector3(v.x, 0, v.z).magnitude);
    }

    [Fact]
    public void SavedCutsAreRebuiltInANewRun()
    {
        Dictionary<int, float> saved = Cut();
        Game.NewRun("LatheScene");
        Game.Run("frames 1");
        Assert.Equal(saved, Game.Get<WorkpieceSegment>("Piece1").GetSaveData());
        // The thinnest saved cut sets Piece1's radius, while the uncut Piece3 keeps 0.3.
        Assert.Equal(saved.Values.Min(), Radius("Piece1"), 4);
        Assert.Equal(0.3f, Radius("Piece3"), 4);

        Bounds bounds = Game.Get<Workpiece>("Workpiece").GetBounds();
        Game.Near(new Vector3(0, 1, 0), bounds.center);
        Assert.Equal(-0.9075, bounds.min.x, 0.001);
    }

    [Fact]
    public void CopyIsDeepAndPasteAndResetRebuildTheSegments()
    {
        Cut();
        Game.Load("LatheScene", newSaveFolder: false);
        Game.Run("frames 1");
        Workpiece workpiece = Game.Get<Workpiece>("Workpiece");
        Dictionary<int, Dictionary<int, float>> copy = workpiece.Copy();
        copy[1].Clear();
        copy[4] = new Dictionary<int, float> { { 5, 0.1f } };
        // Changing the copy leaves the saved segment's two entries untouched, so Copy returns new
        // dictionaries.
        Assert.Equal(2, SaveStruct.GetCurrentLevelWorkpieceData(0).Data[1].Count);

        workpiece.Paste(copy);
        Assert.Empty(Game.Get<WorkpieceSegment>("Piece1").GetSaveData());
        Assert.Equal(0.1f, Game.Get<WorkpieceSegment>("Piece4").GetSaveData()[5]);
        Assert.Equal(0.1f, Radius("Piece4"), 4);

        workpiece.Reset();
        Assert.Empty(Game.Get<WorkpieceSegment>("Piece4").GetSaveData());
        // Reset clears both the segments and the saved data for the workpiece.
        Assert.Empty(SaveStruct.GetCurrentLevelWorkpieceData(0).Data);
        workpiece.WorkpieceIndex = 7;
        Assert.Null(workpiece.Copy());
    }

    [Fact]
    public void SavingUnlocksTheNextLevelOnceEveryWorkpieceHoldsCuts()
    {
        Game.Load("Empty");
        var cut = new Dictionary<int, Dictionary<int, float>> { { 0, new Dictionary<int, float> { { 3, 0.2f } } } };
        SaveStruct.SaveCurrentWorkpieceData(cut, 0);
        SaveStruct.SaveCurrentWorkpieceData(cut, 1);
        // With only workpieces 0 and 1 cut, saving does not unlock level 1.
        SaveStruct.Save(true);
        Assert.False(SaveStruct.Data.Levels[1].Unlocked);

        SaveStruct.SaveCurrentWorkpieceData(cut, 2);
        // Once all three are cut, Save(false) still does not unlock the level; Save(true) does.
        SaveStruct.Save(false);
        Assert.False(SaveStruct.Data.Levels[1].Unlocked);
        SaveStruct.Save(true);
        Assert.True(SaveStruct.Data.Levels[1].Unlocked);

        // A new run keeps both the unlock and the saved cut, and level 2 stays locked.
        Game.NewRun("Empty");
        Assert.True(SaveStruct.Data.Levels[1].Unlocked && !SaveStruct.Data.Levels[2].Unlocked);
        Assert.Equal(0.2f, SaveStruct.GetCurrentLevelWorkpieceData(2).Data[0][3]);
    }
}
