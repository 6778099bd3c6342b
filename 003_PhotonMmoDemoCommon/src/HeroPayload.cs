/*
 * Wraps an integer id as a payload, built either from a new id or from a received dictionary.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	public class HeroPayload : DataPayload<int>
	{
	    public HeroPayload(int newId) : base(newId)
	    {
		}

        public HeroPayload(Dictionary<object, object> data) : base(data)
        {
        }
	}
}
