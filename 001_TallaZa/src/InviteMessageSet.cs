/*
 * Builds an invitation text by choosing a message row valid at a given time and filling in the
 * sender's and the friend's names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class InviteMessageSet : DbEntitySet<GameContext, InviteMessage> {
	#region Constructors
	public InviteMessageSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public InviteMessageSet(GameContext context, IEnumerable<InviteMessage> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public InviteMessageSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	public string GetCurrentInviteMessage(string myName, string friendName) {
		return GetInviteMessage(LSDateTime.LocalNow, myName, friendName);
	}
	
	/// <summary>
	/// The highest Priority message valid at time wins; if the set is empty, none is valid, or its
	/// Message is null, the localized LINE_InvitationMessage string is used. The result goes
	/// through string.Format with myName as {0} and friendName as {1}.
	/// </summary>
	public string GetInviteMessage(DateTime time, string myName, string friendName) {
		string message = null;
		if (this.Any()) {
			InviteMessage target = this
				.OrderByDescending(m => m.Priority)
				.FirstOrDefault(m => m.IsWithinValidTerm(time));
			if (target != null) {
				message = target.Message;
			}
		}

		if (message == null) {
			message = Localization.instance.Get("LINE_InvitationMessage");
		}

		message = string.Format(message, myName, friendName);
		return message;
	}
}
