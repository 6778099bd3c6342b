using UnityEngine;

[AddComponentMenu("Effects/Targeted Motion")]
public class TargetedMotion : MonoBehaviour
{
	public enum TargetLineType
	{
		LERP,
		BEZIER
	}

	// in Unit's local space
	[SerializeField]
	private Vector3 targetControlOffset; // height. side. front/back. (in units + in unit's local space.)
	[SerializeField]
	private Vector3 targetOffset; // height. side. front/back. (in units + in unit's local space.)

	[SerializeField]
	private float targetControlOffsetLerp = 0.5f; // 0 = our position. 1 = target's position.

	[SerializeField]
	private TargetedMotion.TargetLineType targetLineType;

	[SerializeField]
	private bool useTargetBoundsCenter = true;

	private GameObject targetObject;

	private Collider cachedTargetObjectCollider;
	
	private Vector3 sourcePosition;
	private Vector3 controlPointA;
	
	private float elapsedTime; // time elapsed since the beginning of the thrown arc
	
	private Transform cachedTransform;
	
	private GameObject TargetObject
	{
		get
		{
			return this.targetObject;
		}
		set
		{
			// Unsubscribe from the previous target before replacing it, or its responder would
			// keep calling back into this component.
			this.RemoveModelObjectObserver();
			// Drop the old target's collider so it can't be used for the new target before the
			// responder reports a model.
			this.cachedTargetObjectCollider = null;
			this.targetObject = value;
			if (this.targetObject != null)
			{
				ItemModelResponder ims = this.targetObject.GetComponent<ItemModelResponder>();
				if (ims != null)
				{
					ims.ModelObjectProperty.AddObserver(this.OnItemModelResponderModelObjectSet);
				}
			}
		}
	}

	public float TotalTimeToTarget { get; private set; }

	/// <summary>
	/// Where the target is in G A M E space.
	/// </summary>
	private Vector3 TargetPosition
	{
		get
		{
			if (this.TargetObject == null)
			{
				throw new System.InvalidOperationException("trying to get TargetPosition when targetObject is null");
			}

			if (this.useTargetBoundsCenter)
			{
				if (this.cachedTargetObjectCollider != null)
				{
					return this.cachedTargetObjectCollider.bounds.center + this.targetOffset;
				}
				// Without a model collider, aim one unit above the target's pivot.
				return this.TargetObject.transform.position + new Vector3(0, 1, 0) + this.targetOffset;
			}
			return this.TargetObject.transform.position + this.targetOffset;
		}
	}

	private void Awake()
	{
		this.cachedTransform = this.transform;
	}

	/// <summary>
	/// Generate a movement from source (this position) to target (target position)
	///  using the targetControlPoint calculation.
	/// </summary>
	/// <param name="target">target gameObject</param>
	/// <param name="speed">m/s</param>
	public void InitTarget(GameObject target, float speed)
	{
		this.TargetObject = target;

		this.sourcePosition = this.cachedTransform.position;
		Vector3 targetPosition = this.TargetPosition;
		Vector3 distance = targetPosition - this.sourcePosition;
		float totalDistance = distance.magnitude;
		// Speed must be nonzero. For example, 10 units at speed 5 gives 2 seconds.
		this.TotalTimeToTarget = (totalDistance / speed);
		
		// calculate 'control point' for bezier
		this.targetControlOffsetLerp = Mathf.Clamp(this.targetControlOffsetLerp, 0, 1);
		// With source (0,0,0), target (10,0,0) and lerp 0.5, the control point starts at (5,0,0).
		this.controlPointA = Vector3.Lerp(this.cachedTransform.position, targetPosition, this.targetControlOffsetLerp ); // point 0.5 between source and target positions (so there's never an intersection with a flat surface)
		
		// Crossing with world up gives a horizontal vector across the line of flight.
		Vector3 perpendicular = Vector3.Cross( targetPosition - this.controlPointA, Vector3.up );
		Vector3 abovePower = Vector3.up;
		perpendicular.Normalize();
		perpendicular.Scale( this.targetControlOffset );
		// Only the y of targetControlOffset survives here; (0,2,0) lifts the control point by 2
		// units.
		abovePower.Scale( this.targetControlOffset );
		this.controlPointA += perpendicular;
		this.controlPointA += abovePower;
		
		this.FaceTarget();
	}	
	
	private void Update()
	{
		this.elapsedTime += Time.deltaTime;
		
		// bullet flies in direction of target, but can adjust slightly to account for target movement
		if ( this.TargetObject != null )
		{
			// Once the target is gone, the object stops where it is.
			this.cachedTransform.position = this.GetMovePosition();
			this.FaceTarget();
		}
	}

	private void OnDestroy()
	{
		// Keeps the responder from calling a destroyed component.
		this.RemoveModelObjectObserver();
	}

	private void RemoveModelObjectObserver()
	{
		if (this.TargetObject != null)
		{
			ItemModelResponder ims = this.TargetObject.GetComponent<ItemModelResponder>();
			if (ims != null)
			{
				ims.ModelObjectProperty.RemoveObserver(this.OnItemModelResponderModelObjectSet);
			}
		}
	}

	private void OnItemModelResponderModelObjectSet(ItemModelResponder ims)
	{
		// A cleared model keeps the last known collider.
		if (ims.ModelObjectProperty.Value == null)
		{
			return;
		}
		this.cachedTargetObjectCollider = ims.ModelObjectProperty.Value.collider;
		if (this.cachedTargetObjectCollider == null)
		{
			Debug.LogWarning(this.name + " has a target of " + ims.name + " that happens to have a model object with no collider", ims.gameObject);
		}

	}

	private Vector3 GetMovePosition()
	{
		// calculate the part of the arc that has been travelled (0 is at source position, 1 is at target position)
		float movedRatio = this.elapsedTime / this.TotalTimeToTarget;

		switch (this.targetLineType)
		{
		case TargetedMotion.TargetLineType.BEZIER:
			// The target position is read every frame, so the path bends toward a moving target.
			return CalcBezierPosition(this.sourcePosition, this.TargetPosition, this.controlPointA, movedRatio);
		case TargetedMotion.TargetLineType.LERP:
			return Vector3.Lerp(this.sourcePosition, this.TargetPosition, movedRatio);
		default:
			Debug.LogError("Unsupported TargetLineType", this);
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Cubic Bezier with endPos used as the second control point; t is clamped, so the object stays
	/// on the target once time runs out.
	/// </summary>
	private static Vector3 CalcBezierPosition( Vector3 startPos, Vector3 endPos, Vector3 controlPointA, float t )
	{
		t = Mathf.Clamp01( t );
		float negativeT = 1 - t;
		return new Vector3( ( Mathf.Pow( negativeT, 3 ) * startPos.x 
			+ 3 * t * ( negativeT * negativeT ) * controlPointA.x 
			+ endPos.x * ( 3 * t * t * negativeT)
			+ Mathf.Pow( t, 3 ) * endPos.x),
		                   ( Mathf.Pow( negativeT, 3 ) * startPos.y 
			+ 3 * t * ( negativeT * negativeT ) * controlPointA.y 
			+ endPos.y * ( 3 * t * t * negativeT)
			+ Mathf.Pow( t, 3 ) * endPos.y),
		                   ( Mathf.Pow( negativeT, 3 ) * startPos.z 
			+ 3 * t * ( negativeT * negativeT ) * controlPointA.z 
			+ endPos.z * ( 3 * t * t * negativeT)
			+ Mathf.Pow( t, 3 ) * endPos.z) );
	}

	private void FaceTarget()
	{
		Vector3 n = this.TargetPosition - this.cachedTransform.position;
		// Skip turning when closer than 0.01 units, where the direction is nearly zero.
		if (n.sqrMagnitude > 0.0001f)
			this.cachedTransform.forward = Vector3.RotateTowards( this.cachedTransform.position, n, 360 * Mathf.Deg2Rad, 1000 );
	}
}
