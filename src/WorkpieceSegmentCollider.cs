/*
 * Passes collisions with a collider named "DoCut" to the segment: entering shows the parings, and
 * staying starts HandleCollision. Both are ignored when the vertical move is back with no
 * horizontal move.
 */
using UnityEngine;

public class WorkpieceSegmentCollider : MonoBehaviour
{
    public WorkpieceSegment WorkpieceSegment;

    private void OnCollisionEnter(Collision col)
    {
        if (col.collider.name != "DoCut" || (Lathe.MoveDirectionVert == Vector3.back && Lathe.MoveDirectionHorz == Vector3.zero))
        {
            return;
        }

        WorkpieceSegment.Parings.Show(col);
    }

    void OnCollisionStay(Collision col)
    {
        if (col.collider.name != "DoCut" || (Lathe.MoveDirectionVert == Vector3.back && Lathe.MoveDirectionHorz == Vector3.zero))
        {
            return;
        }

        // Started on this component, so the coroutine runs while this component runs.
        StartCoroutine(WorkpieceSegment.HandleCollision(col));
    }
}
