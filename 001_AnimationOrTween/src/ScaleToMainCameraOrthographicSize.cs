using UnityEngine;

/// <summary>
/// Scales the object uniformly by the screen aspect ratio relative to 1.5, re-checking every frame.
/// </summary>
public class ScaleToMainCameraOrthographicSize : MonoBehaviour {

  private float previousAspectRatio;

	void Awake () {
	  	previousAspectRatio = CurrentAspectRatio;

		SetScale(CalculateScaleForCurrentCamera());
	}

  private static float CurrentAspectRatio
  {
    get
    {
      float aspectRatio = (float) Screen.width/(float) Screen.height;

      // Portrait and landscape give the same ratio: 768x1024 and 1024x768 both yield about 1.333.
      if (aspectRatio < 1f)
      {
        //prevent oddness where AR is less than 1, in which case we need to use the INVERTED aspect ratio to make correct scaling comparisons
        aspectRatio = 1f/aspectRatio;
      }

      return aspectRatio;
    }
  }

  private float CalculateScaleForCurrentCamera()
  {
    //adjust this value up or down to scale the entire background by the specified amount
    const float referenceAspectRatio = 1.5f;

    // At 1920x1080, 1.778 / 1.5 gives a scale of about 1.185.
    return CurrentAspectRatio/referenceAspectRatio;
  }

  void LateUpdate()
  {
	  if (previousAspectRatio != CurrentAspectRatio)
	  {
  		SetScale(CalculateScaleForCurrentCamera());
  		// Storing the new ratio stops the scale and the log from repeating each frame.
  		previousAspectRatio = CurrentAspectRatio;
  	}
	}

  private void SetScale(float scale)
  {
    Debug.Log("setting scale to scale = " + scale, this);
    transform.localScale = new Vector3(scale, scale, scale);
  }
}
