/*
 * Declares a sealed debug GUI class whose only method, DoDrawGUI, has an empty body, so calling it
 * draws nothing.
 */
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Common.DungeonModule.Instance;
using Photon.MmoDemo.Common.DungeonModule.Room;
using Photon.MmoDemo.Common.DungeonModule.Room.Maze;
using Photon.MmoDemo.Common.DungeonModule.Room.Maze.Element;
using Photon.MmoDemo.Common.Hash;
using UnityEngine;

internal sealed class DebugDungeonListGui
{
    public void DoDrawGUI()
    {
    }
}
