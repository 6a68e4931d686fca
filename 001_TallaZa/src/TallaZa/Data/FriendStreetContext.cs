using System;
using System.Collections.Generic;
using System.Linq;

namespace TallaZa.Data
{
    /// <summary>
    /// The friend-street context.
    /// </summary>
    public class FriendStreetContext : StreetContext
    {
        public FriendStreetContext()
        {
        }

        public override bool IsFriendStreet { get { return true; } }

        /// <summary>
        /// Create FriendContext from specified dictionary data.
        /// </summary>
        /// <param name="gameContext">The parent GameContext.</param>
        /// <param name="dicPlayer">
        /// If you are specifying the "players" record as well, put it into this argument.
        /// </param>
        /// <param name="dicEntitySets">
        /// The dict that all other records are in. (e.g. get_player_buildings, get_player_npcs...)
        /// </param>
        public static FriendStreetContext CreateFromDictionaries(
            GameContext gameContext, IDictionary<string, object> dicPlayer,
            IDictionary<string, IEnumerable<IDictionary<string, object>>> dicEntitySets
        )
        {
            if (gameContext == null) {
                throw new ArgumentNullException("gameContext");
            }

            // Building rows are rewritten before the sets are built from them, so each set is
            // created with the corrected building_type already in place.
            FixPlayerBuildingType(gameContext, dicEntitySets);
            
            // Create StreetContext from dictionaries.
            FriendStreetContext fs = CreateFromDictionaries<FriendStreetContext>(dicEntitySets);
            // The friend street needs its parent context before any caller touches it, because
            // master lookups such as Buildings go through GameContext.
            fs.GameContext = gameContext;

            // Create player data fromm "players" record.
            var converter = new TallaZa.Data.Dictionary.DictionaryConverter();
            // If dicPlayer is null, whatever the converter returns becomes the only player in the
            // set.
            var player = converter.CreateEntityFromDictionary<Player>(dicPlayer);
            fs.Players = new PlayerSet(fs, player);

            // Fill empty sets.
            if (fs.PlayerBuildings == null) {
                fs.PlayerBuildings = new PlayerBuildingSet(fs);
            }
            if (fs.PlayerCharacters == null) {
                fs.PlayerCharacters = new PlayerCharacterSet(fs);
            }
            if (fs.PlayerScenes == null) {
                fs.PlayerScenes = new PlayerSceneSet(fs);
                // A friend with no scenes is given one Loft scene starting at (-5, 5), so there is
                // always a scene to show.
                fs.PlayerScenes.AddScene(scenes_id.Loft, land_x1: -5, land_x2: 5);
            }
            if (fs.PlayerNpcCustomParts == null) {
                fs.PlayerNpcCustomParts = new PlayerNpcCustomPartSet(fs);
            }
            
            return fs;
        }

        /// <summary>
        /// Save changes made to entities.
        /// </summary>
        public override void SaveChanges(bool runInTransaction = true)
        {
            // A friend's street is read-only. Any save attempt throws, even when the caller runs
            // it inside a GameContext transaction.
            throw new InvalidOperationException("Cannot save friend street data.");
        }
        
        /// <summary>
        /// Overwrites building_type in each player_buildings row with the type from the local
        /// Buildings master table. Rows with no building_id, a null building_id, or an id missing
        /// from the master keep their own building_type. This mutates the caller's dictionaries.
        /// </summary>
        private static void FixPlayerBuildingType(
            GameContext gameContext, IDictionary<string,
            IEnumerable<IDictionary<string, object>>> dicEntitySets
        ) {
            IEnumerable<IDictionary<string, object>> playerBuildingDics = null;
            if (dicEntitySets.TryGetValue("player_buildings", out playerBuildingDics))
            {
                var converter = new ResponseMappedValueConverter();
                foreach (var playerBuildingDic in playerBuildingDics)
                {
                    if (playerBuildingDic.ContainsKey("building_id")
                        && playerBuildingDic["building_id"] != null)
                    {
                        // fix BuildingType property from BuildingId obtained from player.player_buildings.building_id.
                        var buildingId = (int)converter.ConvertToMappedType(playerBuildingDic["building_id"], typeof(int));
                        var building = gameContext.Buildings.Get(buildingId);
                        if (building != null)
                        {
                            playerBuildingDic["building_type"] = (int)building.BuildingType;
                        }
                    }
                }
            }
        }
    }
}
