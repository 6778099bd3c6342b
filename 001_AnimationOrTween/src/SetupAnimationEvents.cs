/*
 * Adds the AnimationEvents described by an AnimationDefinitions to their clips, once per animation
 * component name. A static list of handled names stops duplicate events from being added on later
 * calls, until ClearCacheOfAnimEvents empties it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetupAnimationEvents
{
    /// <summary>
    /// Keyed by the component's GameObject name, so a second object with the same name is skipped.
    /// </summary>
    static List<string> setupAnims = new List<string>();

    public static void SetupEvents( AnimationDefinitions animEventData, UnityEngine.Object errorContextObject )
    {
        if ( animEventData.animationComponent == null )
        {
            Debug.LogWarning( "animation event data is missing its animation component -- won't be set up: " + errorContextObject.name, errorContextObject );
            return;
        }

        if ( setupAnims.Contains( animEventData.animationComponent.name ) )
        {
            return;
        }

        foreach ( AnimationDefinitions.AnimationClipData animEventWrapper in animEventData.allClipData )
        {
            foreach ( AnimationDefinitions.AnimationClipData.ClipEventData animEvent in animEventWrapper.clipData )
            {

                AnimationClip clip = animEventWrapper.clip;
                if ( clip == null )
                {
                    Debug.LogWarning( "null clip passed into SetupAnimationEvents that was going to fire event " + animEvent.messageName + " on " + animEventData.animationComponent.name, animEventData.animationComponent );
                    continue;
                }

                // RequireReceiver makes Unity log an error when the event fires and no script on
                // the object has a method named functionName.
                var newEvent = new AnimationEvent()
                {
                    functionName = animEvent.messageName,
                    time = animEvent.Time,
                    messageOptions = SendMessageOptions.RequireReceiver
                };

                clip.AddEvent( newEvent );
            }
        }

        // Recorded only after every clip is processed; the early return for a missing component
        // records nothing.
        setupAnims.Add( animEventData.animationComponent.name );
    }

    public static void ClearCacheOfAnimEvents()
    {
        setupAnims.Clear();
    }
}
