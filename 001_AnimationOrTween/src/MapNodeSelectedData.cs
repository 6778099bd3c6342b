/// <summary>
/// Value struct describing a selected map node: stage, block, difficulty, affinity, strength and
/// event point award.
/// </summary>
public struct MapNodeSelectedData
{
	public int stageId;
	public int eventPointsAward;
	public Photon.MmoDemo.Common.EventDifficulty difficulty;
	public int blockId;
	public Photon.MmoDemo.Common.Affinity stageAffinity;
	public int stageStrength;
	public Photon.MmoDemo.Common.EventBlockType blockType;
}
