/*
 * Derives a lottery set code and a six-digit number deterministically from an event id, an entry
 * id and a sequence number. GenerateRaw wraps the inputs into range, combines them into one index
 * below 6,000,000, and picks raw values from seeded Fisher–Yates shuffles. Generate then converts
 * the raw values into the two-character code and the number.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// 宝くじの番号を生成するクラス
/// </summary>
public static class TakarakujiNumberGenerator {
	
	//受け付けられるエントリーIDの最大値
	public const int ENTRY_ID_MAX = 50000;

	//受け付けられるシーケンスの最大値
	public const int SEQ_MAX = 120;
	
	//番号のパターン数
	private const int RAW_NUMBER_LIMIT = 5000;
	
	//組番号のパターン数
	private const int RAW_SET_NUMBER_LIMIT = 35 * 35;
	
	//組番号の構成文字列
	private const string SET_NUMBER_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123456789";
	
	//組番号と数字を同時にランダムで生成する

	/// <summary>
	/// 組番号と数字を生成する
	/// </summary>
	/// <param name='eventId'>
	/// 宝くじの事業のユニークなID
	/// </param>
	/// <param name='entryId'>
	/// 1つの抽選会の1つの抽選日の宝くじ全体に採番されていく1ID
	/// </param>
	/// <param name='seq'>
	/// 生成する番号のシーケンス
	/// </param>
	/// <param name='setNumber'>
	/// ２文字の組番号
	/// </param>
	/// <param name='number'>
	/// 数値6桁の番号
	/// </param>
	public static void Generate(int eventId, int entryId, int seq, out string setNumber, out int number)
	{
	    int rawSetNumber;
		int rawNumber;	
	    GenerateRaw(eventId, entryId, seq, out rawSetNumber, out rawNumber);
		setNumber = MakeUnrawSetNumber(rawSetNumber);
		number = MakeUnrawNumber(rawNumber);
	}
	
	/// <summary>
	/// 編集前の数字を生成する
	/// </summary>
	/// <param name='eventId'>
	/// 宝くじの事業のユニークなID
	/// </param>
	/// <param name='entryId'>
	/// 1つの抽選会の1つの抽選日に、宝くじ全体に採番されていく1ID。1 &lt;= entryId &lt;= ENTRY_ID_MAX (ENTRY_ID_MAX を超えていた場合、超えた分、折り返された番号が生成される)
	/// </param>
	/// <param name='seq'>
	/// entryId の宝くじの枝番を生成する。1 &lt;= seq &lt;= SEQ_MAX
	/// </param>
	/// <param name='rawSetNumber'>
	/// 宝くじの組番号
	/// </param>
	/// <param name='rawNumber'>
	/// 宝くじの番号
	/// </param>
	public static void GenerateRaw(int eventId, int entryId, int seq, out int rawSetNumber, out int rawNumber)
	{
		if (entryId < 1 || entryId > ENTRY_ID_MAX) 
		{
			Debug.LogWarning("The entry id is out of expected range: 1 <= entryId <= " + ENTRY_ID_MAX);
			// Wraps the value into 1..ENTRY_ID_MAX and folds negatives to their absolute value: 0
			// becomes 50000, 50001 becomes 1, and -3 becomes 3. The seq check below wraps into
			// 1..SEQ_MAX the same way.
			entryId = (Mathf.Abs(entryId) % ENTRY_ID_MAX + ENTRY_ID_MAX - 1) % ENTRY_ID_MAX + 1;
		}

		if (seq < 1 || seq > SEQ_MAX)
		{
			Debug.LogWarning("The seq is out of expected range: 1 <= seq <= 60");
			seq = (Mathf.Abs(seq) % SEQ_MAX + SEQ_MAX - 1) % SEQ_MAX + 1;
		}
		
		// Each valid pair gets a distinct index from 0 to 5,999,999. For example, entryId 2 and
		// seq 3 give 1*120+2 = 122, so index is 122 and key is 0. key stays below 1200, inside the
		// 1225 set numbers.
		int uniqueIndex = ((entryId - 1) % ENTRY_ID_MAX) * SEQ_MAX + (seq - 1) % SEQ_MAX;
		
		int index = uniqueIndex % RAW_NUMBER_LIMIT;
		int key   = uniqueIndex / RAW_NUMBER_LIMIT;
		
		// Within one key, the permutation gives distinct rawNumbers. Tickets that share a
		// rawNumber share a seed but differ in key, so no two indexes for one eventId produce the
		// same raw pair.
		rawNumber    = UniqueRand(eventId + key,   index, RAW_NUMBER_LIMIT);
		rawSetNumber = UniqueRand(eventId + rawNumber, key,   RAW_SET_NUMBER_LIMIT);
	}
	
	private static int UniqueRand(int seed, int index, int max)
	{
		// Builds and shuffles the whole range on every call. The same seed yields the same
		// permutation through System.Random.
		int[] numbers = Enumerable.Range(0, max).ToArray();
		ShuffleRandom(seed, numbers);
		return numbers[index];
	}
	
	private static void ShuffleRandom(int seed, int[] array) 
	{
        System.Random random = new System.Random(seed);  
        for (var i = array.Length - 1; i > 0; i--) {
            var j = random.Next(i + 1);

            // スワップ操作
            var tmp = array[j];
            array[j] = array[i];
            array[i] = tmp;
        }
    }
	
	private static int MakeUnrawNumber(int rawNumber) 
	{
		if (rawNumber < 0 || rawNumber >= RAW_NUMBER_LIMIT)
			throw new ArgumentOutOfRangeException("rawNumber");
		
		// The mixed-radix digits have sizes 2, 5, 5, 2, 5 and 10, which multiply to 5000, so every
		// raw value maps to a different number. For example, 4999 gives 144149.
		return 100000 * ((rawNumber / 2500) % 2) + 
			    10000 * ((rawNumber /  500) % 5) + 
				 1000 * ((rawNumber /  100) % 5) + 
				  100 * ((rawNumber /   50) % 2) + 
				   10 * ((rawNumber /   10) % 5) + 
				    1 * ((rawNumber /    1) % 10);
	}
	
	private static string MakeUnrawSetNumber(int rawSetNumber) 
	{
		if (rawSetNumber < 0 || rawSetNumber >= RAW_SET_NUMBER_LIMIT)
			throw new ArgumentOutOfRangeException("rawSetNumber");
		
		var charSet = SET_NUMBER_CHARACTERS;
		
		// Two base-35 digits, high digit first: 0 gives "AA" and 36 gives "BB".
		return 
		new string(new char[] { 
			charSet[((rawSetNumber / 35) % 35)],
			charSet[((rawSetNumber) % 35)]
		});
	}
}
