/*
 * Data holder for a drop slot: an index and a base item definition id.
 */
using UnityEngine;

public class DragDropTarget : MonoBehaviour 
{
	public int Index;
	public int BaseItemDefID;
}
