/*
 * Shows emote definitions in pages of eight reusable buttons. Start creates the buttons once and
 * fills the first page, so Populate relies on Start having run first. Populate sorts the
 * definitions by SortNumber, recomputes the page count, then binds or hides each slot for the
 * current page. The left and right handlers wrap the page index around and repopulate. A clicked
 * child sends its emote, closes the tray and logs an analytics event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common.Hash;

public class EmoteWindow : MonoBehaviour
{
	private const int entriesPerPage = 8;

	[SerializeField]
	private GameObject emoteButtonPrefab;
	[SerializeField]
	private UIGrid buttonGrid;
	[SerializeField]
	private ButtonTray emoteTray;

	[SerializeField]
	private UIButton previousButton;
	[SerializeField]
	private UIButton nextButton;
	
	private List<EmoteButton> emoteButtons;

	/// <summary>
	/// Grid position captured in Awake and restored on each tray show and each repopulation.
	/// </summary>
	private Vector3 gridLocalPos;
	private int emotePage;
	private bool hasPopulated;
	private int pageCount;

	void Awake()
	{
		this.gridLocalPos = this.buttonGrid.transform.localPosition;
	}


	void Start()
	{
		this.emotePage = 0;
		this.emoteButtons = new List<EmoteButton>();

		for(int i = 0; i < 8; i++)
		{
			EmoteButton newButton = 
				NGUITools.AddChild(buttonGrid.gameObject, emoteButtonPrefab)
					.GetComponent<EmoteButton>();
			emoteButtons.Add(newButton);
		}

		this.buttonGrid.Reposition();

		Populate();
	}

	public void OnTrayShow(bool show)
	{
		this.buttonGrid.transform.localPosition = gridLocalPos;


		if (show && !this.hasPopulated)
			Populate();
	}

	public void Populate()
	{
		List<EmoteDefinition> availableEmotes = EmoteDefinitionController.Instance.Definitions.OrderBy(x => x.SortNumber).ToList();

		// For example, 17 emotes give ceil(17 / 8.0) = 3 pages.
		pageCount = Mathf.CeilToInt((availableEmotes.Count) / (float)entriesPerPage);

		int startEmote = emotePage*entriesPerPage;
		for(int i = 0; i < entriesPerPage; i++)
		{
			int emoteIndex = i + startEmote;

			if(emoteIndex < availableEmotes.Count)
			{
				emoteButtons[i].gameObject.SetActive(true);
				emoteButtons[i].Init(this, availableEmotes[emoteIndex]);
				emoteButtons[i].gameObject.name = i.ToString() + " - Emote Button";
			}
			else
			{
				emoteButtons[i].gameObject.SetActive(false);
			}
		}

		hasPopulated = true;

		this.buttonGrid.transform.localPosition = gridLocalPos;
	}

	public void OnEmoteRightClicked()
	{
		// Wraps from the last page to the first: with 3 pages, page 2 goes to 0.
		emotePage = emotePage == pageCount-1 ? 0 : emotePage+1;
		Populate();
	}

	public void OnEmoteLeftClicked()
	{
		// Wraps from the first page back to the last.
		emotePage = emotePage == 0 ? pageCount-1 : emotePage-1;
		Populate();
	}

	public void OnChildClicked(EmoteButton button)
	{
		Operations.Emote(button.emoteDef.Id);
		emoteTray.ShowTray(false,false);
		Analytics.LogEvent(AnalyticsEvents.PLAYER_EMOTE,"emoteId",button.emoteDef.Id.ToString(),"inDungeon",GameController.IsInDungeon.ToString());
	}

}
