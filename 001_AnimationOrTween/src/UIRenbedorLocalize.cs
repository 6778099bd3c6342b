/*
 * Sets the required UILabel's text from key through PriroRex.String on the first OnEnable or
 * Start, and only once. An empty key logs a warning and blanks the label, and it stays
 * unlocalized, so later calls retry.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UIRenbedorLocalize : MonoBehaviour
{
	#region Fields
	public string key;
	
	private UILabel label;
	private bool localized = false;
	#endregion
	
	#region Private methods
	private void DoLocalize()
	{
		if (localized) return;

		if (label == null) label = transform.GetComponent<UILabel>();
		
		if (string.IsNullOrEmpty(key))
		{
			Debug.LogWarning("UIRenbedorLocalize--missing key for object: " + gameObject.name, this);
			label.text = string.Empty;
			return;
		}
		
		label.text = PriroRex.String(key);
		localized = true;
	}
	#endregion
	
	#region Unity events
	
	void OnEnable ()
	{
		DoLocalize();
	}
	
	void Start ()
	{
		DoLocalize();
	}
	#endregion
}
