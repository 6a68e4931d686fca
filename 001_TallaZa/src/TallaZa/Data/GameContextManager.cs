using System;
using TallaZa.Data.SQLite;

namespace TallaZa.Data
{
    /// <summary>
    /// This class is designed to separate handle GameContext from GameManager.
    /// </summary>
    public class GameContextManager
    {
        public GameContextManager()
        {
        }

        /// <summary>
        /// Gets current game context.
        /// </summary>
        public GameContext GameContext { get; private set; }
        
        public void InitializeGameContext()
        {
            // Only one context may exist per manager. A second call throws instead of replacing
            // the context that callers already hold.
            if (GameContext != null) {
                throw new InvalidOperationException("GameContext already created.");
            }

            // The save-data connection is shared by the master tables and the player's street
            // through the GameContext constructor.
            var gameContextDB = SaveDataConnectionProvider.Get();
            GameContext = new GameContext(gameContextDB);
        }
    }
}
