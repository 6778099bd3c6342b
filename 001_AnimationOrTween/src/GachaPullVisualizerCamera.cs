using UnityEngine;

/// <summary>
/// Moves the camera along its own forward axis from the start position and tilts it between 35 and
/// 26 degrees as the distance goes from -5 to 0.
/// </summary>
public class GachaPullVisualizerCamera : MonoBehaviour
{

    bool zooming=false;
    float zoomStart=0.0f;
    float zoomEnd=0.0f;
    float zoomElapsed=0.0f;
    float zoomTime=0.0f;
    Vector3 startPosition;
    float currentCameraDistance;

    private float ZoomedInCameraAngleDegrees
    {
        get;
        set;
    }

    private float ZoomedOutCameraAngleDegrees
    {
        get { return 26.0f; }
    }

    private float MinDistance
    {
        get { return -5.0f; }
    }

    private float MaxDistance
    {
        get { return 0.0f; }
    }

    private float CurrentCameraDistanceRatio
    {
        // Maps the distance range -5..0 onto 0..1, so -5 gives 0 and -2.5 gives 0.5.
        get { return (CurrentCameraDistance - MinDistance) / (MaxDistance - MinDistance); }
    }

    private float CurrentCameraDistance
    {
        get
        {
            return currentCameraDistance;
        }
        set
        {
            currentCameraDistance = value;
            // Setting the distance always re-tilts the camera, so the angle stays tied to the
            // distance.
            UpdateCameraAngle();
        }
    }

    private float CurrentCameraAngle
    {
        // With the 35-degree zoomed-in angle, a distance of -2.5 gives a tilt of 30.5 degrees.
        get { return Mathf.Lerp(ZoomedInCameraAngleDegrees, ZoomedOutCameraAngleDegrees, CurrentCameraDistanceRatio); }
    }

    void Awake() 
    {
        startPosition = transform.position;
        ZoomedInCameraAngleDegrees = 35.0f;
    }

    private void UpdateCameraAngle()
    {
        Vector3 rotation = transform.rotation.eulerAngles;
        rotation.x = CurrentCameraAngle;
        transform.rotation = Quaternion.Euler(rotation);
    }

    public void ZoomToHero(float evolutionTime)
    {
        if (zooming)
        {
            return;
        }
        // Equal angles at both ends keep the tilt fixed at 26 degrees while zooming to the hero.
        ZoomedInCameraAngleDegrees = ZoomedOutCameraAngleDegrees;
        zooming = true;
        zoomStart = CurrentCameraDistance;
        zoomEnd = -1.5f;
        zoomElapsed = 0.0f;
        zoomTime = evolutionTime;
    }

    public void ZoomToCrystal(float crystalOpenTime)
    {
        if (zooming)
        {
            return;
        }
        ZoomedInCameraAngleDegrees = 35.0f;
        zooming = true;
        zoomStart = CurrentCameraDistance;
        // An open time of 2 seconds gives a target distance of -1.5.
        zoomEnd = -(crystalOpenTime*0.75f); // go 3/4th from here
        zoomElapsed = 0.0f;
        zoomTime = crystalOpenTime;
    }

    public void ResetToDefaultState()
    {
        // Unlike the zoom calls, this overrides any zoom in progress and always takes 1 second.
        zooming = true;
        zoomStart = CurrentCameraDistance;
        zoomEnd = 0.0f;
        zoomElapsed = 0.0f;
        zoomTime = 1.0f;
    }

    void LateUpdate() 
    {
        if(zooming)
        {
            zoomElapsed+=Time.deltaTime;
            // Clamping elapsed time makes the last frame land exactly on t = 1.
            if(zoomElapsed>zoomTime)
            {
                zooming = false;
                zoomElapsed = zoomTime;
            }
            // A zoomTime of zero makes this division produce NaN or infinity.
            float t = zoomElapsed/zoomTime;
            // Zooming toward 0 overshoots at the end; zooming away from 0 eases and overshoots at
            // both ends.
            if(zoomEnd>zoomStart)
                t = easeOutBack(0, 1, t);
            else
                t = easeInOutBack(0, 1, t);
            float zoomCurrent = zoomStart + (zoomEnd - zoomStart)*t;
            CurrentCameraDistance = zoomCurrent;
            transform.position = startPosition + CalculateDistanceOffset();
        }
    }

    private static float easeInOutBack(float start, float end, float value) 
    {
        float s = 1.5f;
        end -= start;
        // The curve is split at the halfway point, and each half is scaled back to 0..2.
        value = value / .5f;
        if (value < 1)
        {
            s *= 1.525f;
            return end * 0.5f * (value * value * (((s) + 1) * value - s)) + start;
        }
        value -= 2;
        s *= 1.525f;
        return end * 0.5f * ((value) * value * (((s) + 1) * value + s) + 2) + start;
    } 

    private static float easeOutBack(float start, float end, float value)
    {
        float s = 1.5f;
        end -= start;
        value = value - 1;
        return end * ((value) * value * ((s + 1) * value + s) + 1) + start;
    }

    private Vector3 CalculateDistanceOffset()
    {
        // A negative distance moves the camera forward from its start position.
        return transform.forward*-CurrentCameraDistance;
    }
}
