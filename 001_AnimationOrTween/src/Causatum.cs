using UnityEngine;

public class Causatum : System.IComparable<Causatum>
{
	public float remainingTime;
	public Priority priority;
	public Type type;
	public float speedModifier;
	public float distance;
	public float speed;
	public Vector3 sourcePosition;
	
	public int CompareTo(Causatum other)
	{
		// Equal priorities are ordered by shorter remaining time first.
		if (priority != other.priority)
		{
			// higher number = higher priority, so higher should go first
			return -priority.CompareTo(other.priority);
		}
		// sort by remaining time, lower first as they expire faster
		return remainingTime.CompareTo(other.remainingTime);
	}
	
	public void Apply()
	{
		// applies top priority effect
		switch (type)
		{
		case Type.Reposition:
			GameController.Instance.PlayerComponent.OnReposition(sourcePosition);
			break;
		// Knockback applies nothing itself; it still occupies the top of the queue.
		case Type.Knockback:
			break;
		case Type.Pull:
			GameController.Instance.PlayerComponent.OnPull(distance, speed, sourcePosition);
			break;
		case Type.Stun:
			GameController.Instance.PlayerComponent.OnStun();
			break;
		case Type.SpeedModifier:
			// need to get composite modifier
			float modifier = GameController.Instance.PlayerComponent.CausatumScheduler.GetCompositeSpeedModifier();
			GameController.Instance.PlayerComponent.SetMaxSpeedMultiplier(modifier);
			break;
		}
	}
	
	/// <summary>
	/// Stops only the pull coroutine, whatever this effect's type is.
	/// </summary>
	public void Cancel()
	{
		// cancels the effect in progress
		GameController.Instance.PlayerComponent.StopCoroutine("CoPull");
	}
	
	public enum Priority
	{
		SpeedModifier = 1,
		Stun = 2,
		/// <summary>
		/// Pull and Knockback compare as equal priority.
		/// </summary>
		Pull = 3,
		Knockback = 3,
		Reposition = 4
	}
	
	public enum Type
	{
		Reposition,
		Knockback,
		Pull,
		Stun,
		SpeedModifier
	}
}
