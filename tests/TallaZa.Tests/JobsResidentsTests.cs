using System;
using TallaZa.Data;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The town's residents (jobs 16, 17) on a game context built from entity lists and handed to LSGameManager
    /// (ManagersTests.NewGame).
    /// </summary>
    [Collection("Engine")]
    public class JobsResidentsTests
    {
        [Fact]
        public void AClothBoughtWithCoinsIsPaidForAndWorn()
        {
            var game = ManagersTests.NewGame();
            var street = game.Street;
            var coat = new BodyClothTableItem { Id = 5, ClothClass = clothes_clothes_class.BodyCloth, PriceType = clothes_price_type.Coin, Price = 200 };
            game.Clothes = new ClothSet(game, new Cloth[] { coat });
            var resident = new PlayerNonThemeCharacterTableItem { Id = 1, PlayerId = 1 };
            street.PlayerCharacters = new PlayerCharacterSet(street, new PlayerCharacter[] { resident });
            game.Player.AddCoin(250, "TEST");

            Assert.True(coat.BuyByCoin(game.Player, resident));
            Assert.Equal(50, game.Player.Coin);
            Assert.True(resident.Wears(coat));
            Assert.Equal(5, resident.BodyClothId);

            resident.BodyClothId = null;
            Assert.False(coat.BuyByCoin(game.Player, resident));
            Assert.Equal(50, game.Player.Coin);
            Assert.False(resident.Wears(coat));
        }
    }
}
