/*
 * Holds a 3 by 3 slot machine symbol grid indexed [row, column] from the top left, and builds
 * eight three-cell bet lines from it. WonLines keeps the lines whose own Wins is true.
 * FillUnfixedSymbols fills each empty cell in a fixed order with a random supplied symbol that is
 * not on any line through that cell. When every supplied symbol is already on those lines, it
 * picks from all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace TallaZa.SlotMachine
{
	/// <summary>
	/// 図柄配置クラスです。
	/// </summary>
	public class SymbolLayout
	{
		public SymbolLayout (SlotMachineSymbol[] symbols)
		{
			Symbols = new SlotMachineSymbol[3, 3];

			for (var y = 0; y < 3; y++) {
				for (var x = 0; x < 3; x++) {
					// The flat array is read row by row and needs at least nine elements; example:
					// element 5 goes to [1, 2].
					Symbols [y, x] = symbols [y * 3 + x];
				}
			}
		}

		public SymbolLayout (SlotMachineSymbol[,] symbols)
		{
			Symbols = new SlotMachineSymbol[3, 3];
			
			for (var y = 0; y < 3; y++) {
				for (var x = 0; x < 3; x++) {
					// Copies into a new array, so editing this layout leaves the source array
					// unchanged.
					Symbols [y, x] = symbols [y, x];
				}
			}
		}

		public SymbolLayout (SymbolLayout other)
			: this (other.Symbols)
		{
		}

		/// <summary>
		/// 図柄です。
		/// </summary>
		/// <remarks>
		/// 配置箇所を示す２次元配列のインデックスは、左上を原点 [0,0] として扱います。
		/// [縦方向, 横方向] のインデックスを持ちます。
		/// </remarks>
		public SlotMachineSymbol[,] Symbols { get; private set; }

		/// <summary>
		/// リール位置を指定して、配置された図柄を取得します。
		/// </summary>
		/// <value>配置された図柄。</value>
		/// <param name="y">リールのビジュアル上の縦位置。0 - 2です。</param>
		/// <param name="x">リールのビジュアル上の横位置。0 - 2です。</param>
		public SlotMachineSymbol this [int y, int x] {
			get { return Symbols [y, x]; }
			private set { Symbols [y, x] = value; }
		}

		/// <summary>
		/// リール位置を指定して、配置された図柄を取得します。
		/// </summary>
		/// <value>配置された図柄。<see cref="ReelPosition"/></value>
		/// <param name="pos">リールのビジュアル上の位置を示す<see cref="ReelPosition"/></param>
		/// <seealso cref="ReelPosition"/>
		public SlotMachineSymbol this [ReelPosition pos] {
			get { return this [pos.Y, pos.X]; }
			private set { this [pos.Y, pos.X] = value; }
		}

		public IEnumerable<BetLine> BetLines
		{ 
			// Lines are rebuilt on every enumeration, so they reflect cells filled since the last
			// call.
			get {
				yield return BetLine (1);
				yield return BetLine (2);
				yield return BetLine (3);
				yield return BetLine (4);
				yield return BetLine (5);
				yield return BetLine (6);
				yield return BetLine (7);
				yield return BetLine (8);
			}
		}

		public IEnumerable<BetLine> WonLines
		{
			get { return BetLines.Where (x => x.Wins); }
		}

		public BetLine BetLine (int idx)
		{
			switch (idx) {
			case 1:
				return new BetLine (this, new int[,] { { 1, 0 }, { 1, 1 }, { 1, 2 } });
			case 2:
				return new BetLine (this, new int[,] { { 0, 0 }, { 0, 1 }, { 0, 2 } });
			case 3:
				return new BetLine (this, new int[,] { { 2, 0 }, { 2, 1 }, { 2, 2 } });
			case 4:
				return new BetLine (this, new int[,] { { 0, 0 }, { 1, 1 }, { 2, 2 } });
			case 5:
				return new BetLine (this, new int[,] { { 2, 0 }, { 1, 1 }, { 0, 2 } });
			case 6:
				return new BetLine (this, new int[,] { { 0, 0 }, { 1, 0 }, { 2, 0 } });
			case 7:
				return new BetLine (this, new int[,] { { 0, 1 }, { 1, 1 }, { 2, 1 } });
			case 8:
				return new BetLine (this, new int[,] { { 0, 2 }, { 1, 2 }, { 2, 2 } });
			default:
				throw new ArgumentOutOfRangeException ("idx");
			}
		}

		/// <summary>
		/// 入っていない図柄を、指定した図柄から選んで埋めます。
		/// </summary>
		/// <param name="availableSymbolsToFill">入っていない箇所に入れこむ図柄のリスト</param>
		public void FillUnfixedSymbols (IEnumerable<SlotMachineSymbol> availableSymbolsToFill)
		{
			// Centre first, then corners, then edges; the centre lies on four lines and each
			// corner on three.
			var targetPoses = new ReelPosition[] {
				new ReelPosition (1, 1), new ReelPosition (0, 0), new ReelPosition (0, 2),
				new ReelPosition (2, 0), new ReelPosition (2, 2), new ReelPosition (0, 1),
				new ReelPosition (1, 0), new ReelPosition (1, 2), new ReelPosition (2, 1),
			};
			
			foreach (var pos in targetPoses) {
				if (this [pos] != null)
					continue;
				var linesIncludingTheTargetPosition =
					BetLines.Where (l => l.Positions.Any (p => p == pos));
				// Except drops any symbol already on a line through this cell, including cells
				// filled earlier in this loop, and also removes duplicates from the candidates.
				var symbolsDoesNotuBeOnTheSameLine =
					availableSymbolsToFill.Except (linesIncludingTheTargetPosition.SelectMany (l => l.Symbols));
				var availableSymbols =
					symbolsDoesNotuBeOnTheSameLine.Any () ? symbolsDoesNotuBeOnTheSameLine : availableSymbolsToFill;
				this [pos] = availableSymbols.PickRandom ();
			}
		}

	}
}
