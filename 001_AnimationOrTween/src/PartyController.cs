/*
 * Holds the client's list of party members and keeps it in step with the server party events
 * attached in AttachEvents. A full party message rebuilds the list, add and remove messages change
 * single entries, and update messages refresh a member in place. List-level changes go to
 * observers registered through AddPartyMemberObserver. Health changes go to
 * PartyMemberHealthChangedAction.
 */
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public sealed class PartyController
{
	private readonly List<PartyMember> partyMembers = new List<PartyMember>();

	public PartyController()
	{
	}

	public int NumPartyMembers { get { return partyMembers.Count; } }

	public event Action<PartyMember> PartyMemberHealthChangedAction;
	/// <summary>
	/// Private, so observers can only join through AddPartyMemberObserver, which also replays the
	/// current list to them.
	/// </summary>
	private event Action<List<PartyMember>> PartyMembersChangedAction;

	public void AttachEvents( Game game )
	{
		game.ServerEvents.PartyMemberDataReceived += OnGetParty;
		game.ServerEvents.PartyMemberChanged += UpdatePartyMember;
		game.ServerEvents.PartyMemberAdded += OnPartyMemberAdded;
		game.ServerEvents.PartyMemberRemoved += RemovePartyMember;
	}

	private void OnGetParty( List<Dictionary<object, object>> partyMembers )
	{
		// Observers may be told twice: once here if the list was non-empty, and again after the
		// rebuild.
		ClearPartyMembers();

		foreach( Dictionary<object, object> member in partyMembers )
		{
			AddMember( member );
		}

		SendOnPartyMembersChanged();
	}

	private void OnPartyMemberAdded( Dictionary<object, object> partyMemberHashtable )
	{
		AddMember( partyMemberHashtable );
		SendOnPartyMembersChanged();
	}

	private void AddMember( Dictionary<object, object> hashData )
	{
		PartyMember party = new PartyMember();
		PartyMember.UpdateFromHashtable( party, hashData );

		partyMembers.Add( party );
	}

	public void ClearPartyMembers()
	{
		int originalCount = partyMembers.Count;
		partyMembers.Clear();

		if( originalCount > 0 )
		{
			SendOnPartyMembersChanged();
		}
	}

	public void AddPartyMemberObserver( Action<List<PartyMember>> observer )
	{
		// Replays the current members only when there are some, so with an empty party a new
		// observer gets no call until the next change. The list itself is passed, so observers see
		// later changes to it.
		if( partyMembers.Count > 0 )
		{
			observer( partyMembers );
		}

		PartyMembersChangedAction += observer;
	}

	public void RemovePartyMemberObserver( Action<List<PartyMember>> observer )
	{
		PartyMembersChangedAction -= observer;
	}

	/// <summary>
	/// Removes the party member from the party list when told to by the service
	/// </summary>
	/// <param name="partyMemberData"></param>
	private void RemovePartyMember( Dictionary<object, object> partyMemberData )
	{
		// The member id (byte key 0) must be there as an int, else the lookup or the cast throws.
		int id = (int)partyMemberData[(byte)PartyDataKey.MemberId];

		PartyMember partyMember = null;

		foreach( var member in partyMembers )
		{
			if( member.Id.Equals( id ) )
			{
				partyMember = member;
				break;
			}
		}

		if( partyMember != null )
		{
			partyMembers.Remove( partyMember );
		}
		
		// Observers are notified even when no member with that id was found.
		SendOnPartyMembersChanged();
	}

	/// <summary>
	/// Update the party list with values returned from the service for the given party member
	/// </summary>
	/// <param name="partyMemberData"></param>
	private void UpdatePartyMember( Dictionary<object, object> partyMemberData )
	{
		int id = (int)partyMemberData[(byte)PartyDataKey.MemberId];

		// The loop has no break, so every member with this id is updated.
		foreach( var member in partyMembers )
		{
			if( member.Id.Equals( id ) )
			{
				bool hasSentHealthUpdate = false;
				var updatedValues = PartyMember.UpdateFromHashtable( member, partyMemberData );

				foreach( var code in updatedValues )
				{
					switch( code )
					{
						case PartyMember.HashKeyCode.Alive:
						case PartyMember.HashKeyCode.Hp:
							// A change to both Alive and Hp yields a single health event for the
							// member.
							if( hasSentHealthUpdate )
							{
								break;
							}
							SendPartyMemberHealthChanged( member );
							hasSentHealthUpdate = true;
							break;
						// Id changes are expected and ignored, and any other changed key only logs
						// a warning. Updates never raise the list-changed observers.
						case PartyMember.HashKeyCode.Id: break;
						default:
							Debug.LogWarning( "unhandled party member update value type " + code );
							break;
					}
				}
			}
		}
	}

	private void SendOnPartyMembersChanged()
	{
		if( PartyMembersChangedAction != null )
		{
			PartyMembersChangedAction( partyMembers );
		}
	}

	private void SendPartyMemberHealthChanged( PartyMember partyMember )
	{
		if( PartyMemberHealthChangedAction != null )
		{
			PartyMemberHealthChangedAction( partyMember );
		}
	}
}
