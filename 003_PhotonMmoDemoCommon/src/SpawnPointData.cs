/*
 * Keeps a spawn point's index and radius on top of EntityData; new instances start with index -1
 * and radius 1.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public class SpawnPointData : EntityData
    {
		private int index;
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}

		private float radius;
		public float Radius
		{
			get
			{
				return radius;
			}
			set
			{
				radius = value;
			}
		}

		public SpawnPointData()
		{
			Index = -1;
			Radius = 1;
		}
	}
}
