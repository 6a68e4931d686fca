/*
 * Holds Badge entities loaded from SQLite, taken from a given sequence or left empty, and offers
 * lazy filters that pick the badges placed on the main menu or in the shop.
 */
using SQLite4Unity3d;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BadgeSet : TallaZa.Data.DbEntitySet<TallaZa.Data.GameContext, Badge>/*GENERATED*/ {
    public BadgeSet(TallaZa.Data.GameContext context, TallaZa.Data.SQLite.SQLiteConnection dbConnection)/*GENERATED*/
        : base(context, dbConnection) {
        Initialize_Generated();
    }

    public BadgeSet(TallaZa.Data.GameContext context, IEnumerable<Badge> entities)/*GENERATED*/
        : base(context, entities) {
        Initialize_Generated();
    }

    public BadgeSet(TallaZa.Data.GameContext context)/*GENERATED*/
        : base(context) {
        Initialize_Generated();
    }
	
	public IEnumerable<Badge> GetMainMenuBadgesData()
	{
		// The PlaceId check runs again on every enumeration, so later changes to the set show up.
		return this.Where( b => b.PlaceId == badges_place_id.MainMenu );
	}

	public IEnumerable<Badge> GetShopBadgesData()
	{
		return this.Where( b => b.PlaceId == badges_place_id.Shop );
	}

	void Initialize_Generated()/*GENERATED*/
    {
    }
}
