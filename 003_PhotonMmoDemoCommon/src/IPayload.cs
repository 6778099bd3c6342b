using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A piece of data attached to an inbox message, sent as a dictionary whose "Type" key names its class.
    /// </summary>
    public interface IPayload
    {
        Dictionary<object, object> Serialize();
    }
}
