/*
 * A clickable emote entry: Init stores the owning window and emote definition and sets the child
 * label to the localized name; clicks forward back to that window.
 */
using UnityEngine;
using Photon.MmoDemo.Client;

public class EmoteButton : MonoBehaviour
{
	private EmoteWindow parentWindow;

	public EmoteDefinition emoteDef { get; private set; }

	public void Init(EmoteWindow parentWindow, EmoteDefinition def)
	{
		this.parentWindow = parentWindow;
		this.emoteDef = def;

		UILabel lab = GetComponentInChildren<UILabel>();

		lab.text = Util.GetLocalizedName(emoteDef);
	}

	public void OnClicked()
	{
		// A click before Init is ignored because no window is set.
		if(parentWindow != null)
			parentWindow.OnChildClicked(this);
	}
}
