/*
 * Describes one pay line as a set of reel positions read against a symbol layout, and tests the
 * symbols found there. Wins holds when every symbol equals the first. Richies holds when exactly
 * two distinct symbols appear and one of them appears once. GetRichiCombination then reports the
 * repeated symbol and the position of the odd one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TallaZa.SlotMachine
{
	public struct BetLine
	{
		/// <summary>
		/// Reads the first three rows of positions, taking column 0 as Y and column 1 as X; any
		/// rows past the third are ignored.
		/// </summary>
		public BetLine(SymbolLayout symbols, int[,] positions)
			: this(symbols, Enumerable.Range(0, 3).Select(i => new ReelPosition(positions[i, 0], positions[i, 1]))) {
		}
		public BetLine(SymbolLayout symbols, IEnumerable<ReelPosition> positions)
			: this() {
			Layout = symbols;
			Positions = positions.ToArray();
		}

		public SymbolLayout Layout { get; private set; }
		public ReelPosition[] Positions { get; private set; }
		public IEnumerable<SlotMachineSymbol> Symbols {
			get {
				foreach (var pos in Positions)
					yield return Layout[pos];
			}
		}

		public bool Richies {
			get {
				var groups = Symbols.GroupBy(s => s).ToArray();
				return groups.Length == 2 && groups.Any(g => g.Count() == 1);
			}
		}
		public bool Wins {
			get {
				var symbol = Symbols.FirstOrDefault();
				return Symbols.All(s => s == symbol);
			}
		}

		public SlotMachineSymbol WinningSymbol {
			get {
				if (Wins) return Symbols.First();
				return null;
			}
		}
		public SlotMachineSymbol GetRichiCombination(out ReelPosition uselessReelPosition) {
			if (Richies) {
				var richiSymbol = Symbols.GroupBy(s => s).Where(g => g.Count() != 1).Select(g => g.Key).First();
				var layout = Layout;
				uselessReelPosition = Positions.Where(p => layout[p] != richiSymbol).First();
				return richiSymbol;
			} else {
				uselessReelPosition = ReelPosition.Unknown;
				return null;
			}
		}
	}
}
