/*
 * A row of a pet's diary entry, holding raw ids, with read-only properties that look up the
 * related objects in the global LSGameManager.GameContext.Street collections. Each access repeats
 * the lookup, and none of the results is stored.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerPetDiary
{
    public PlayerPetDiary()
    {
    }
    [Column("id")]
    public int Id { get; set; }
    [Column("player_id")]
    public int PlayerId { get; set; }
    [Column("player_pet_id")]
    public int PlayerPetId { get; set; }
    [Column("player_pet_visit_id")]
    public int PlayerPetVisitId { get; set; }
    /// <summary>
    /// The first message id is required, while the second and third may be null.
    /// </summary>
    [Column("pet_diary_message_id1")]
    public int PetDiaryMessageId1 { get; set; }
    [Column("pet_diary_message_id2")]
    public int? PetDiaryMessageId2 { get; set; }
    [Column("pet_diary_message_id3")]
    public int? PetDiaryMessageId3 { get; set; }
    [Column("friend_player_id")]
    public int FriendPlayerId { get; set; }

    public PetBroughtItem GetDiaryItem
    {
        get
        {
            PlayerPetBroughtStatusSet statuses = LSGameManager.GameContext.Street.PlayerPetBroughtStatuses;
            return statuses.GetDiaryItem(this);
        }
    }

    public PlayerPet PlayerPet
    {
        get
        {
            return LSGameManager.GameContext.Street.PlayerPets.Get(PlayerPetId);
        }
    }

    public PetData MasterPet
    {
        get
        {
            // Kept in a local so the lookup runs once for both the null test and the result.
            PlayerPet pet = PlayerPet;

            if (pet == null)
            {
                return null;
            }
            else
            {
                return pet.AdultMasterData;
            }
        }
    }
    
    public string PetName
    {
        get
        {
            // Looks up the pet twice. It gives an empty string rather than null when no pet
            // matches PlayerPetId.
            if (PlayerPet != null)
            {
                return PlayerPet.Name;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
