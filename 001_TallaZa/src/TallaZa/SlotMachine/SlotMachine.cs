/*
 * Runs a 3x3 slot machine: nine reels spin together, and a stop sequence brings them to rest on a
 * target SymbolLayout, then pays prizes and raises OnRollingFinished. Generate or Initialize must
 * set the StreetContext first, since the settings, symbols, lots and omen effects all come from
 * it. Roll starts the spin, and DrawLotAndStop or any StopWith overload then funnels into the
 * _StopWith coroutine. That coroutine stops most reels at random delays and may hold back one last
 * reel to build tension on winning or richi lines. The IsRolling and stopping flags keep a second
 * roll or stop from starting while one is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TallaZa.Data;

namespace TallaZa.SlotMachine
{
    public class SlotMachine : MonoBehaviour
    {
        /// <summary>
        /// Holds the nine reels as a flat row-major array, so the indexer maps [y, x] to y * 3 + x.
        /// For example, [1, 2] reads reels[5].
        /// </summary>
        [Serializable]
        public class ReelSet : IEnumerable<Reel>
        {
            public Reel[] reels = null;

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public Reel this[int y, int x]
            {
                get { return reels[y * 3 + x]; }
            }

            public Reel this[ReelPosition pos]
            {
                get { return this[pos.Y, pos.X]; }
            }

            public IEnumerator<Reel> GetEnumerator()
            {
                foreach (var r in reels) yield return r;
            }
        }

        /// <summary>
        /// Interval fields are in seconds, since they feed Random.Range and WaitForSeconds.
        /// </summary>
        public ReelSet reels = null;
        public float minStopInterval = 2;
        public float maxStopInterval = 4;
        /// <summary>
        /// Delay range for the held-back last reel, counted from when the others have stopped; used
        /// only when no richi effect sets the delay.
        /// </summary>
        public float lastReelMinStopIntervalAfterOthers = 2;
        public float lastReelMaxStopIntervalAfterOthers = 4;
        /// <summary>
        /// Subtracted from every scheduled stop delay, with the result clamped at zero. A 2.3 s
        /// interval waits 1.8 s before StopAt.
        /// </summary>
        public float adjustmentSecondsToStop = 0.5f;
        public SsSprite spriteOmenEffect = null;
        public SsSprite spriteRichiEffect = null;

        bool initialized = false;
        /// <summary>
        /// Set for the length of one _StopWith run, so overlapping stop requests exit at once.
        /// </summary>
        bool stopping = false;

        int _bet = 1;

        /// <summary>
        /// Checks both arguments before instantiating, so a returned machine is always initialized.
        /// </summary>
        public static SlotMachine Generate(SlotMachine prefab, Vector3 position, Data.StreetContext context)
        {
            if (prefab == null) throw new ArgumentNullException("prefab");
            if (context == null) throw new ArgumentNullException("context");

            var machine = Instantiate(prefab, position, Quaternion.identity);
            machine.Initialize(context);

            return machine;
        }

        /// <summary>
        /// Raised last in _StopWith, after prizes are granted and both flags are cleared, so a
        /// handler may call Roll again.
        /// </summary>
        public event Action<SlotMachine, IEnumerable<BetLine>> OnRollingFinished;

        public int Bet
        {
            get { return _bet; }
            // Clamps to 1..MaxBetCount, so 0 becomes 1. It reads Settings, so a context must be
            // set before assigning.
            set { _bet = Mathf.Clamp(value, 1, Settings.MaxBetCount); }
        }

        public bool IsRolling { get; private set; }

        /// <summary>
        /// Enumerates the nine grid cells; used to build last-reel candidates and the set of
        /// earlier-stopping reels.
        /// </summary>
        public static IEnumerable<ReelPosition> ReelPositions
        {
            get
            {
                yield return new ReelPosition(0, 0);
                yield return new ReelPosition(0, 1);
                yield return new ReelPosition(0, 2);
                yield return new ReelPosition(1, 0);
                yield return new ReelPosition(1, 1);
                yield return new ReelPosition(1, 2);
                yield return new ReelPosition(2, 0);
                yield return new ReelPosition(2, 1);
                yield return new ReelPosition(2, 2);
            }
        }

        public Data.StreetContext Context { get; private set; }
        /// <summary>
        /// These accessors return null until Initialize has stored a context.
        /// </summary>
        public SlotMachineSettings Settings { get { return Context != null ? Context.SlotMachineSettings : null; } }
        public SlotMachineSymbolSet Symbols { get { return Context != null ? Context.SlotMachineSymbols : null; } }
        public SlotMachineLotSet Lots { get { return Context != null ? Context.SlotMachineLots : null; } }
        public SlotMachineOmenEffectSet OmenEffects { get { return Context != null ? Context.SlotMachineOmenEffects : null; } }
 
        /// <summary>
        /// May run only once per instance; a second call throws.
        /// </summary>
        public void Initialize(Data.StreetContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (initialized) throw new InvalidOperationException("Already initialized.");

            Context = context;
            initialized = true;
        }

        /// <summary>
        /// Returns false without spinning when the machine is uninitialized or already rolling;
        /// otherwise it marks rolling before starting each reel.
        /// </summary>
        public bool Roll()
        {
            if (!initialized)
            {
                Debug.LogWarning("SlotMachine not initialized.");
                return false;
            }

            if (IsRolling) return false;

            IsRolling = true;
            foreach (var reel in reels) reel.Roll();

            return true;
        }

        /// <summary>
        /// Leaves IsRolling untouched, so it does not block or enable a later stop sequence.
        /// </summary>
        public void RollImmediatelyAtRandom()
        {
            foreach (var reel in reels) reel.RollImmdediatelyAtRandom();
        }

        /// <summary>
        /// Maps each lot to its Weight, keyed with an entity-id comparer, and lets
        /// SE9Utility.PickRandomWithWeight choose the winner. The Coroutine that StopWith returns
        /// is discarded here.
        /// </summary>
        public void DrawLotAndStop()
        {
            var won = SE9Utility.PickRandomWithWeight(
                Lots.ToDictionary(
                    l => l,
                    l => l.Weight,
                    new EntityIdEqualityComparer<SlotMachineLot>()));
            Debug.Log(string.Format("Won Lot: LayoutGroup={0} Symbols={1} Weight={2} RichiEffect={3}",
                won.LayoutGroup.Name,
                string.Join(",", won.Symbols.Where(x => x != null).Select(x => x.Name).ToArray()),
                won.Weight,
                (won.RichiEffect != null ? won.RichiEffect.Name : "null")));

            StopWith(won);
        }

        /// <summary>
        /// Chooses an omen effect from the lot's rarity, then stops on the lot's symbol layout with
        /// its richi effect.
        /// </summary>
        public Coroutine StopWith(SlotMachineLot lot)
        {
            var omenEffect = PickOmenEffectFor(lot);
            if (omenEffect != null) {
                Debug.Log(string.Format("Picked Omen Effect: Name={0}", omenEffect.Name));
            }

            return StopWith(lot.GetSymbolLayout(), omenEffect, lot.RichiEffect);
        }

        /// <summary>
        /// Resolves each name to the first symbol with that name; Enumerable.First throws if none
        /// matches. Null cells stay null and are filled later by FillUnfixedSymbols.
        /// </summary>
        public Coroutine StopWith(string[,] targetNameLayout, SlotMachineOmenEffect omenEffect = null, SlotMachineRichiEffect richiEffect = null)
        {
            var layout = new SlotMachineSymbol[3, 3];
            for (var y = 0; y < 3; y++)
            {
                for (var x = 0; x < 3; x++)
                {
                    layout[y, x] = (targetNameLayout[y, x] != null
                        ? Symbols.First(s => s.Name == targetNameLayout[y, x])
                        : null);
                }
            }
            return StopWith(layout, omenEffect, richiEffect);
        }

        public Coroutine StopWith(SlotMachineSymbol[,] targetLayout, SlotMachineOmenEffect omenEffect = null, SlotMachineRichiEffect richiEffect = null)
        {
            return StopWith(new SymbolLayout(targetLayout), omenEffect, richiEffect);
        }

        public Coroutine StopWith(SymbolLayout targetLayout, SlotMachineOmenEffect omenEffect = null, SlotMachineRichiEffect richiEffect = null)
        {
            return StartCoroutine(_StopWith(targetLayout, omenEffect, richiEffect));
        }

        IEnumerator _StopWith(SymbolLayout targetLayout, SlotMachineOmenEffect omenEffect, SlotMachineRichiEffect richiEffect)
        {
            // Exits without effect unless a roll is active, no stop is running and the machine is
            // initialized. The returned Coroutine then simply completes.
            if (!IsRolling || stopping || !initialized) yield break;

            stopping = true;

            // Builds a new SymbolLayout from the argument, then has FillUnfixedSymbols complete
            // the cells that were left open.
            targetLayout = new SymbolLayout(targetLayout);
            targetLayout.FillUnfixedSymbols(Symbols);

            var lastStoppedReelSpecified = TryChooseLastStoppedReel(targetLayout, out var lastStoppedReelPos, out var richiOrWonLines);
            // This is a deferred query: all nine positions, or eight when a last reel was chosen.
            // It is re-evaluated each time it is enumerated below.
            var earlierStoppedReelPoses = ReelPositions.Where(pos => {
                if (lastStoppedReelSpecified && lastStoppedReelPos == pos) return false;
                return true;
            });

            // Tracks the earliest scheduled stop, which becomes the base time for the omen effect.
            var minInterval = float.MaxValue;

            foreach (var reelPos in earlierStoppedReelPoses)
            {
                var reel = reels[reelPos];
                var interval = UnityEngine.Random.Range(minStopInterval, maxStopInterval);
                minInterval = Mathf.Min(interval, minInterval);
                StartCoroutine(InvokeStop(reel, interval, targetLayout[reelPos]));
            }

            if (omenEffect != null) StartCoroutine(PlayOmenEffect(omenEffect, minInterval));

            var earlierStoppedReels = earlierStoppedReelPoses.Select(pos => reels[pos]);
            // Polls once per frame until every earlier reel reports it is no longer rolling.
            while (earlierStoppedReels.Any(r => r.Rolling)) {
                yield return null;
            }

            if (lastStoppedReelSpecified)
            {
                // Signals richi on every reel of the chosen lines except the held-back one. A reel
                // shared by two lines gets OnRichi twice.
                foreach (var richiOrWonLine in richiOrWonLines)
                {
                    foreach (var pos in richiOrWonLine.Positions)
                    {
                        if (pos == lastStoppedReelPos) continue;

                        var reel = reels[pos];
                        reel.OnRichi();
                    }
                }

                float interval;
                // A richi effect sets the final delay to its animation length; without one, a
                // random delay is used.
                if (richiEffect != null) {
                    float playTime;
                    PlayRichiEffect(richiEffect, out playTime);
                    interval = playTime;
                }
                else {
                    interval = UnityEngine.Random.Range(lastReelMinStopIntervalAfterOthers, lastReelMaxStopIntervalAfterOthers);
                }

                var lastStoppedReel = reels[lastStoppedReelPos];
                StartCoroutine(InvokeStop(lastStoppedReel, interval, targetLayout[lastStoppedReelPos]));

                while (lastStoppedReel.Rolling)
                {
                    yield return null;
                }
            }

            // Collects the reels on winning lines once each, even where lines cross, so OnWon runs
            // once per reel.
            var wonReels = targetLayout.BetLines.Where(x => x.Wins).SelectMany(x => x.Positions).Distinct().Select(x => reels[x]);
            foreach (var wonReel in wonReels)
            {
                wonReel.OnWon();
            }

            var wonLines = targetLayout.WonLines;
            AcquirePrizes(wonLines);

            IsRolling = false;
            stopping = false;

            if (OnRollingFinished != null) OnRollingFinished(this, wonLines);
        }

        /// <summary>
        /// Picks the reel to stop last, or returns false when the layout has no winning and no
        /// richi lines. Scores are compared in a fixed order: most lines touched, then most wins,
        /// then highest prize rank. Remaining ties go to the center, then to any cell in the middle
        /// row or column, then to a random pick.
        /// </summary>
        bool TryChooseLastStoppedReel(SymbolLayout resultSymbols, out ReelPosition lastStoppedPos, out BetLine[] richiOrWonLines)
        {
            var betLines = resultSymbols.BetLines;

            var wins = betLines.Where(l => l.Wins);
            var richies = betLines.Where(l => l.Richies);

            if (!wins.Any() && !richies.Any())
            {
                lastStoppedPos = ReelPosition.Unknown;
                richiOrWonLines = null;
                return false;
            }

            // A winning line counts at every one of its positions.
            var posToWins = wins
                .SelectMany(l => l.Positions.Select(p => new { Line = l, Position = p, WinningSymbol = l.WinningSymbol }))
                .GroupBy(x => x.Position)
                .ToDictionary(x => x.Key);
            // A richi line counts only at the single position that GetRichiCombination reports for
            // it.
            var posToRichies = richies
                .Select(l => {
                    ReelPosition pos;
                    var richiSymbol = l.GetRichiCombination(out pos);
                    return new { Line = l, Position = pos, RichiSymbol = richiSymbol };
                })
                .GroupBy(x => x.Position)
                .ToDictionary(x => x.Key);

            var candidates = ReelPositions.Select(pos => {
                var winCount = 0;
                var richiCount = 0;
                var highestPrizeRank = 0;
                var lines = new List<BetLine>();

                if (posToWins.ContainsKey(pos))
                {
                    var lps = posToWins[pos];
                    winCount = lps.Count();
                    highestPrizeRank = lps.Max(x => x.WinningSymbol.PrizeRank);
                    lines.AddRange(lps.Select(x => x.Line));
                }

                if (posToRichies.ContainsKey(pos))
                {
                    var lps = posToRichies[pos];
                    richiCount = lps.Count();
                    highestPrizeRank = Mathf.Max(highestPrizeRank, lps.Max(x => x.RichiSymbol.PrizeRank));
                    lines.AddRange(lps.Select(x => x.Line));
                }

                // Worked example: a win on the middle row plus a richi reported at the center
                // gives the center a total of 2. The other middle-row cells get 1, so the center
                // is picked.
                return new {
                    Position = pos,
                    TotalCount = winCount + richiCount,
                    WinCount = winCount,
                    RichiCount = richiCount,
                    WonOrRichiLines = lines,
                    HighestRank = highestPrizeRank
                };
            });

            var center = new ReelPosition(1, 1);

            // Each MaxBy keeps the whole group with the top key, so ties carry through to the next
            // criterion.
            candidates = candidates
                .GroupBy(x => x.TotalCount)
                .MaxBy(x => x.Key);
            candidates = candidates
                .GroupBy(x => x.WinCount)
                .MaxBy(x => x.Key);
            candidates = candidates
                .GroupBy(x => x.HighestRank)
                .MaxBy(x => x.Key);
            if (candidates.Any(x => x.Position == center))
            {
                candidates = candidates.Where(x => x.Position == center);
            }
            else if (candidates.Any(x => x.Position.X == 1 || x.Position.Y == 1))
            {
                candidates = candidates.Where(x => x.Position.X == 1 || x.Position.Y == 1);
            }

            var picked = candidates.PickRandom();
            richiOrWonLines = picked.WonOrRichiLines.ToArray();
            lastStoppedPos = picked.Position;
            return true;
        }

        IEnumerator InvokeStop(Reel reel, float seconds, SlotMachineSymbol symbol)
        {
            // Waits the interval minus adjustmentSecondsToStop, never less than zero, before
            // asking the reel to stop on its target symbol.
            yield return new WaitForSeconds(Mathf.Max(seconds - adjustmentSecondsToStop, 0));
            reel.StopAt(symbol);
        }

        /// <summary>
        /// Returns the lot's weight as a share of the summed weights of all lots.
        /// </summary>
        private float CalcWinProbabilityOf(SlotMachineLot lot)
        {
            var sum = Lots.Select(x => x.Weight).Sum();
            return lot.Weight / sum;
        }

        /// <summary>
        /// Walks the thresholds in order and returns the rank of the first one the probability
        /// meets. With thresholds 0.1 and 0.01, a probability of 0.05 gives rank 2, and anything
        /// below both gives rank 3.
        /// </summary>
        public int CalcRarityRankOf(SlotMachineLot lot)
        {
            var rank = 1;
            var prob = CalcWinProbabilityOf(lot);
            foreach (var threshold in Settings.RarityRankThresholds)
            {
                if (prob >= threshold) return rank;
                rank += 1;
            }
            return rank;
        }

        /// <summary>
        /// Each omen effect is weighted for the lot's rarity rank, and one is picked by weight.
        /// </summary>
        SlotMachineOmenEffect PickOmenEffectFor(SlotMachineLot lot)
        {
            var rank = CalcRarityRankOf(lot);

            var map = OmenEffects.ToDictionary(x => x, x => x.GetWeightForRarityRank(rank), new EntityIdEqualityComparer<SlotMachineOmenEffect>());
            return SE9Utility.PickRandomWithWeight(map);
        }

        IEnumerator PlayOmenEffect(SlotMachineOmenEffect omenEffect, float timingToStopFirstReel)
        {
            if (omenEffect == null) {
                Debug.LogWarning("omen effect is null.");
                yield break;
            }

            // Timing is an offset from the first reel stop; a total below zero is clamped so the
            // effect starts at once.
            yield return new WaitForSeconds(Mathf.Max(timingToStopFirstReel + omenEffect.Timing, 0));

            var animation = omenEffect.LoadAnimation();
            if (animation != null) {
                PlayOnlyOnceAndDisable(spriteOmenEffect, animation);
            }
        }

        /// <summary>
        /// Reports how long the last reel should wait. It falls back to 2 seconds when there is no
        /// effect or no animation loads.
        /// </summary>
        void PlayRichiEffect(SlotMachineRichiEffect richiEffect, out float playTime)
        {
            if (richiEffect == null) {
                Debug.LogWarning("richi effect is null.");
                playTime = 2;
                return;
            }

            var animation = richiEffect.LoadAnimation();
            if (animation == null) {
                playTime = 2;
                return;
            }

            PlayOnlyOnceAndDisable(spriteRichiEffect, animation);
            // Length is EndFrame / FPS, so 60 frames at 30 FPS gives 2 seconds.
            playTime = ((float)animation.EndFrame) / ((float)animation.FPS);
        }

        /// <summary>
        /// Plays the animation once on the given sprite, which is shown only while it plays. The
        /// finish callback hides the sprite and removes itself.
        /// </summary>
        void PlayOnlyOnceAndDisable(SsSprite sprite, SsAnimation animation)
        {
            sprite.Animation = animation;
            sprite.ResetAnimationStatus();
            sprite.PlayCount = 1;
            sprite.AnimationFinished = _ => {
                sprite.gameObject.SetActive(false);
                sprite.AnimationFinished = null;
            };
            sprite.gameObject.SetActive(true);
            sprite.Play();
        }

        void AcquirePrizes(IEnumerable<BetLine> wonLines)
        {
            foreach (var wonLine in wonLines) AcquirePrizes(wonLine);
        }

        /// <summary>
        /// Pays one line at the current Bet. Lines without a winning symbol, or a missing context,
        /// are skipped with a warning.
        /// </summary>
        void AcquirePrizes(BetLine wonLine)
        {
            if (Context == null) {
                Debug.LogWarning("context not set.");
                return;
            }

            var symbol = wonLine.WinningSymbol;
            if (symbol == null) {
                Debug.LogWarning("not won?");
                return;
            }

            var prize = symbol.GetPrize(Bet);
            prize.Receive(Context);
        }

        /// <summary>
        /// Gathers the asset bundles needed by symbols, lots and omen effects, skipping null sets.
        /// It downloads them and reports success through onFinished.
        /// </summary>
        public void DownloadRequiredAssetBundles(Action<SlotMachine, bool> onFinished)
        {
            var assetDataList = new List<AssetBundleData>();

            if (Symbols != null) assetDataList.AddRange(Symbols.SelectMany(x => x.GetRequiredAssetBundles()));
            if (Lots != null) assetDataList.AddRange(Lots.SelectMany(x => x.GetRequiredAssetBundles()));
            if (OmenEffects != null) assetDataList.AddRange(OmenEffects.SelectMany(x => x.GetRequiredAssetBundles()));

            LSAssetBundleDownloader downloader = new LSAssetBundleDownloader();
            downloader.Download(0, assetDataList, (ok, _) => { onFinished(this, ok); }, null);
        }

        /// <summary>
        /// Unloads the animations that omen effects and lot richi effects may have loaded, when the
        /// component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (OmenEffects != null) {
                foreach (var omenEffect in OmenEffects) {
                    omenEffect.UnloadAnimation();
                }
            }

            if (Lots != null) {
                foreach (var lot in Lots) {
                    if (lot.RichiEffect != null) lot.RichiEffect.UnloadAnimation();
                }
            }
        }
    }
}
