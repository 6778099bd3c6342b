/*
 * Follows an ItemModelResponder on screen and supplies the base follower with bounds taken from
 * the target model's collider, looked up lazily and cached.
 */
using UnityEngine;

public class ScreenspaceActorFollower : ScreenspaceObjectFollower
{
  private ItemModelResponder target;
  private Collider cachedCollider;


    public ItemModelResponder Target
    {
        get { return target; }
        set
        {
          // Clearing the cache makes TargetBounds look up the new target's collider; value must
          // not be null, since its gameObject is read.
          cachedCollider = null;
          target = value;
          SetTargetObject(value.gameObject);
          FollowTarget();
        }
    }

    protected override Bounds TargetBounds
    {
        get
        {
            if (cachedCollider == null && Target != null && Target.ModelObject != null)
            {
              cachedCollider = Target.ModelObject.collider;
            }

            if (cachedCollider == null)
            {
                // Without a collider, a one-unit box centred on cachedTransform's position is
                // used.
                return new Bounds(cachedTransform.position, Vector3.one);
            }

            // this might not work for all cases.
            return cachedCollider.bounds;
        }
    }
}
