/*
 * Keeps the milled shape of a workpiece made of WorkpieceSegment children in SaveStruct, keyed by
 * WorkpieceIndex. Save collects each segment's GetSaveData by PieceId. Paste and Reset change the
 * stored data first, then RestoreSaved makes every segment rebuild its mesh from it. For an
 * instance on the machine, Awake takes the index and scale from SaveStruct.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Workpiece : MonoBehaviour
{
    public Transform colliderWorkpiece;
    public bool IsOnMachine;
    public int WorkpieceIndex;

    public Bounds GetBounds()
    {
        // Starting from the first renderer's bounds keeps the origin out of the box. With no
        // renderers the result is an empty box at the origin.
        Bounds bounds = new Bounds();
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderers.Length; i++)
        {
            if (i == 0)
            {
                bounds = renderers[i].bounds;
            }
            else
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
        }

        return bounds;
    }

    public void SwitchSide()
    {
        var bounds = GetBounds();

        // Turns the piece half a turn about the vertical axis through its visual centre, not about
        // its pivot.
        transform.RotateAround(bounds.center, Vector3.up, 180.0f);

        if (colliderWorkpiece != null)
        {
            // The collider is turned the same way so it stays aligned with the mesh.
            colliderWorkpiece.RotateAround(bounds.center, Vector3.up, 180.0f);
        }
    }

    public Dictionary<int, Dictionary<int, float>> Copy()
    {
        var data = SaveStruct.GetCurrentLevelWorkpieceData(WorkpieceIndex);
        if (data == null)
        {
            return null;
        }
        return data.Copy().Data;
    }

    public void Paste(Dictionary<int, Dictionary<int, float>> data)
    {
        SaveStruct.SaveCurrentWorkpieceData(data, WorkpieceIndex);
        // Passes true in the position where Save passes unlockNextLevel.
        SaveStruct.Save(true);

        RestoreSaved();
    }

    public void Save(bool unlockNextLevel = false)
    {
        WorkpieceSegment[] pieces = GetComponentsInChildren<WorkpieceSegment>();
        var data = new Dictionary<int, Dictionary<int, float>>();

        foreach (WorkpieceSegment item in pieces)
        {
            // Two segments with the same PieceId would make Add throw.
            data.Add(item.PieceId, item.GetSaveData());
        }

        SaveStruct.SaveCurrentWorkpieceData(data, WorkpieceIndex);
        SaveStruct.Save(unlockNextLevel);
    }

    public void Reset()
    {
        var data = SaveStruct.GetCurrentLevelWorkpieceData(WorkpieceIndex);
        // Entries are cleared in place, so segments find no piece data when they rebuild.
        data.Data.Clear();

        SaveStruct.Save(false);

        RestoreSaved();
    }

    public void RestoreSaved()
    {
        WorkpieceSegment[] pieces = GetComponentsInChildren<WorkpieceSegment>();

        foreach (WorkpieceSegment item in pieces)
        {
            item.RestoreSaved();
        }
    }

    void Awake()
    {
        if (!IsOnMachine)
        {
            return;
        }

        WorkpieceIndex = SaveStruct.CurrentWorkpieceIndex;

        transform.localScale = SaveStruct.CurrentWorkpieceScale;
        // The sibling "WorkpieceCollider" gets the same scale so that it matches the mesh.
        Helper.FindTransform(transform.parent, "WorkpieceCollider", false).localScale = SaveStruct.CurrentWorkpieceScale;
    }
}
