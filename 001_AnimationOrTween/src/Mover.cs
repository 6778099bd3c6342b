/*
 * Tracks an object's last synced pose and sends it to the server at a limited rate. TrySyncMove
 * records a changed position or rotation, derives velocity from the frame's delta, and, when
 * online with a peer, stores it as the pending move. SubmitPendingMoves, called per frame, sends
 * that move at most once per 0.2 seconds and then clears it, so newer moves overwrite unsent ones.
 */
using Photon.MmoDemo.Client;
using UnityEngine;

public sealed class Mover
{
    private Move pendingMove;

    private float timeSinceLastMove;

    public Vector3 SyncedPosition { get; private set; }

    public Quaternion SyncedRotation { get; private set; }

    public Vector3 SyncedVelocity { get; private set; }

    public Vector3 DeltaPosition { get; private set; }

    public void SubmitPendingMoves(Item item)
    {
        timeSinceLastMove += Time.deltaTime;
        // The timer runs even without a pending move, so the first move after a pause goes out on
        // the next call.
        if (pendingMove != null && timeSinceLastMove >= 0.2f)
        {
            Operations.Move(item.Id, item.Type, pendingMove.position, pendingMove.rotation, pendingMove.velocity, pendingMove.timeStamp, false);
            timeSinceLastMove = 0f;
            pendingMove = null;
        }
    }

    public bool TrySyncMove(Vector3 position, Quaternion rotation, bool forceSync = false)
    {
        if (SyncedPosition != position || SyncedRotation != rotation || forceSync)
        {
            DeltaPosition = position - SyncedPosition;
            SyncedPosition = position;
            SyncedRotation = rotation;
            SyncedVelocity = Vector3.zero;
            // A zero-length frame would divide by zero, so velocity stays zero.
            if (Time.deltaTime > 0f)
            {
                SyncedVelocity = DeltaPosition / Time.deltaTime;
            }
            if (!GameController.Instance.Offline && GameController.Instance.Game.Peer != null)
            {
                pendingMove = new Move
                {
                    position = Util.ToFloatArray(SyncedPosition),
                    rotation = Util.ToFloatArray(SyncedRotation),
                    velocity = Util.ToFloatArray(SyncedVelocity),
                    timeStamp = GameController.Instance.Game.Peer.ServerTimeInMilliSeconds
                };
            }
            return true;
        }
        // An unchanged pose keeps any pending move.
        DeltaPosition = Vector3.zero;
        return false;
    }

    private class Move
    {
        public float[] position;

        public float[] rotation;

        public float[] velocity;

        public int timeStamp;
    }
}
