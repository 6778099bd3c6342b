/*
 * Base for fireable scene components; both hooks do nothing unless overridden.
 */
using UnityEngine;

public class Fireable : MonoBehaviour
{
	public virtual void Fire() 
	{
	}
	
	public virtual void SetFireCount(int count) 
	{
	}
}
