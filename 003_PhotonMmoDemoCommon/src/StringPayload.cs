using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// Text payload whose data is a string, built from a Photon data dictionary.
	/// </summary>
	public class StringPayload : DataPayload<string>
	{
		public StringPayload(Dictionary<object, object> data) : base(data)
		{
		}
	}
}
