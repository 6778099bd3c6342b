/*
 * Base class for player movement behaviours. Update runs the subclass's DoUpdate until Complete
 * marks the strategy finished. The input hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;
using Detour;
using Detour.DetourCrowd;

public class MoveStrategy
{
	public MoveStrategy( Player player )
	{
		Player = player;
	}

	public Player Player
	{
		get;
		private set;
	}

	public bool IsComplete
	{
		get;
		private set;
	}

	public void Update()
	{
		if (IsComplete)
			return;

		DoUpdate();
	}

	public virtual void InputPositionChanged( Vector3 position )
	{
	}

	public virtual void InputDirectionChanged( Vector3 direction )
	{
	}

	protected virtual void DoUpdate()
	{
	}

	public void Complete()
	{
		IsComplete = true;
		Stop();
	}

	protected void Stop()
	{
		// Sets the current position as the move target and resets the crowd agent there, so the
		// agent halts in place.
		var playerPos = Player.transform.position.ToDtVector3();
		Player.NavigationController.RequestMoveTarget( Player.AgentId, playerPos );
		Player.NavigationController.Crowd.ResetAgent( Player.AgentId, playerPos );
	}

	/// <summary>
	/// The threshold is compared with a squared distance, so the default 0.05 means about 0.22
	/// units.
	/// </summary>
	protected bool IsWithinRange( Vector3 targetPos, float thresholdDistance = 0.05f )
	{
		return (targetPos - Player.transform.position).sqrMagnitude <= thresholdDistance;
	}
}
