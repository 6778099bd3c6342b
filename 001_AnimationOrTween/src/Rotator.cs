/*
 * Spins the object about rotationAxis once per LateUpdate, ramping speed up from zero by
 * rotationAccel per second until it is capped at rotationSpeed, counted in full turns per second.
 * Start may swap in the shared item values and add a random starting angle.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	private float currentRotationSpeed;
	private Transform cachedTransform;
	
	[SerializeField]
	private Vector3 rotationAxis = new Vector3(0, 1, 0);

	[SerializeField]
	private float rotationSpeed = 1.5f;

	[SerializeField]
	private float rotationAccel = 2f;

	[Tooltip("Ignore the rotation speed/acceleration and use the static item parameters instead")]
	[SerializeField]
	private bool isItem = true;
	private static float itemRotateSpeed = 0.5f;
	private static float itemRotateAccel = 0.5f;

	[Tooltip("offset the rotation by an arbitrary amount on spawn (prevents things from being in sync)")]
	[SerializeField]
	private bool startWithRandomRotation = true;
	
    /// <summary>
    /// Fetched once on first access and reused afterwards.
    /// </summary>
    public Transform transform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = GetComponent<Transform>();
            }

            return cachedTransform;
        }
    }

    void Start () 
	{
        if (isItem)
        {
            // Items all get 0.5 speed and 0.5 acceleration, so they reach full speed after one
            // second.
            this.rotationSpeed = itemRotateSpeed;
            this.rotationAccel = itemRotateAccel;
        }

	    if (startWithRandomRotation)
	    {
           this.transform.Rotate(rotationAxis, Random.Range(0f, 360f));
		}
	}

    void LateUpdate () 
	{
	    RotateMe();
    }

    public void RotateMe()
    {
        currentRotationSpeed += rotationAccel * Time.deltaTime;

        this.currentRotationSpeed = Mathf.Clamp(this.currentRotationSpeed, 0, this.rotationSpeed);

        // Turns per second times 360 times frame time gives degrees this frame; 1.5 turns per
        // second at 0.02 s is 10.8 degrees.
        var rotateAmount = (this.currentRotationSpeed * 360) * Time.deltaTime;
        this.transform.Rotate(rotateAmount * this.rotationAxis.x, rotateAmount * this.rotationAxis.y, rotateAmount * this.rotationAxis.z);
    }
}
