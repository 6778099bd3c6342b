/*
 * Serializable action effect whose knockback distance defaults to 3.
 */
using System;

namespace Photon.MmoDemo.Common
{
	[Serializable]
	public class KnockbackDef : ActionEffect
	{
		public float Distance = 3;

	    public KnockbackDef()
		{
		}
	}
}
