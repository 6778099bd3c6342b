using UnityEngine;

/// <summary>
/// This component is supposed to prevent the user from doing things while waiting
/// for server communications. Right now we're unsure if it should exist or what its
/// interface should be so this is a stub.
/// </summary>
public class WaitForServer : MonoBehaviour 
{
    #region Fields
    public ServerTransactionType type;
    #endregion

    #region Methods
    /// <summary>
    /// Stores the kind of server transaction being waited on; nothing else is done with it here.
    /// </summary>
    public void Init(ServerTransactionType t)
    {
        this.type = t;
    }
    #endregion

    #region Enums
    public enum ServerTransactionType
    {
        Purchase
    }	
    #endregion
	
}
