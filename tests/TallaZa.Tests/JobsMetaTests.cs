using System;
using System.Linq;
using TallaZa.Data;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// Meta jobs through the game's own classes: the login bonus marked at the start panel and received.
    /// </summary>
    public class JobsMetaTests
    {
        [Fact]
        public void LoginBonusIsMarkedOncePerDayAndItsRewardReceived()
        {
            var game = new GameContext();
            game.LoginBonusSettingsSet = new LoginBonusSettingsSet(game, new[] { new LoginBonusSettings { Id = 1, DailyLoginBorderTime = TimeSpan.Zero } });
            game.LoginBonusSeries = new LoginBonusSeriesSet(game, new[] { new LoginBonusSeries { Id = 1,
                StartDatetime = DateTime.Now.AddDays(-1), EndDatetime = DateTime.Now.AddDays(5), LanguageMask = new LSLanguageMask(1) } });
            game.LoginBonuses = new LoginBonusSet(game, new[] {
                new LoginBonus { Id = 1, LoginBonusSeriesId = 1, Day = 1, RewardType = LSReceivableRewardType.Coin, RewardQuantity = 100 },
                new LoginBonus { Id = 2, LoginBonusSeriesId = 1, Day = 2, RewardType = LSReceivableRewardType.Coin, RewardQuantity = 200 },
            });
            var street = game.Street;
            var player = new Player { Id = 1, Created = DateTime.Now, Language = new LSUserLanguage(LSUserLanguageCode.ja) };
            street.Players = new PlayerSet(street, player);
            street.PlayerLoginBonuses = new PlayerLoginBonusSet(street);

            street.PlayerLoginBonuses.MakeEntryLoginBonus();
            var waiting = street.PlayerLoginBonuses.GetReceivableBonuses().Single();
            Assert.Equal(1, waiting.Day);
            Assert.True(waiting.Receive(street));

            Assert.Equal(100, player.Coin);
            Assert.Equal(player_login_bonuses_status.Received, waiting.Status);
            Assert.True(street.PlayerLoginBonuses.IsReceivedLoginBonus());
            street.PlayerLoginBonuses.MakeEntryLoginBonus();
            Assert.Empty(street.PlayerLoginBonuses.GetReceivableBonuses());
        }
    }
}
