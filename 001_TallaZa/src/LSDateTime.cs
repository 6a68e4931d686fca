/*
 * Gets current times and converts between Japan time and the device's local time by adding the
 * difference of whole UTC offsets to DateTime values. Japan is a fixed zone nine hours ahead of
 * UTC. The local zone is rebuilt from the device's present offset on each access, and converted
 * results carry an Unspecified Kind.
 */
using System;

/// <summary>
/// 日本時間とローカル時間の時刻・タイムゾーンを扱うクラス。
/// </summary>
public class LSDateTime
{
    /// <summary>
    /// A custom zone with only a base offset and no adjustment rules, so it is always nine hours
    /// ahead of UTC.
    /// </summary>
    public static readonly TimeZoneInfo JapanTimeZone = TimeZoneInfo.CreateCustomTimeZone(id: "Japan",
                                                                                          baseUtcOffset: new TimeSpan(+9, 0, 0),
                                                                                          displayName: "Japan",
                                                                                          standardDisplayName: "Japan"
                                                                                         );

    /// <summary>
    /// タイムゾーンのズレを補正するための時間を取得・設定する。
    /// </summary>
    public static TimeSpan SpecialOffset
    {
        get;
        set;
    }
    /// <summary>
    /// 現在の日本時間の時刻を取得する。
    /// </summary>
    public static DateTime JapanNow
    {
        get { return GetCurrentTimeOf(timeZone: JapanTimeZone); }
    }

    /// <summary>
    /// クライアント環境の現在時刻を取得する。
    /// </summary>
    public static DateTime LocalNow
    {
        get
        {
            DateTime dateTime = DateTime.Now;
            return dateTime;
        }
    }

    public static DateTime LocalToday
    {
        get
        {
            // Midnight at the start of the device's current day, with Kind Local carried over from
            // DateTime.Now.
            return LocalNow.Date;
        }
    }

    /// <summary>
    /// クライアント環境で定義されているタイムゾーン情報を取得する。
    /// </summary>
    public static TimeZoneInfo LocalTimeZone
    {
        get
        {
            DateTime now = DateTime.Now;
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(now);
            // The offset is sampled at this moment and the zone has no adjustment rules, so
            // conversions through it apply the current offset to any date.
            return TimeZoneInfo.CreateCustomTimeZone(id: "Local", baseUtcOffset: utcOffset, displayName: "Local", standardDisplayName: "Local");
        }
    }

    /// <summary>
    /// 指定したタイムゾーンにおける現在時刻を求める。
    /// </summary>
    /// <param name="timeZone">現在時刻を求めたいタイムゾーン</param>
    /// <returns>timeZoneにおける現在時刻</returns>
    public static DateTime GetCurrentTimeOf(TimeZoneInfo timeZone)
    {
        // Only BaseUtcOffset is used. With UTC at 16:30, Japan gives 01:30 on the following day.
        DateTime converted = DateTime.UtcNow.Add(timeZone.BaseUtcOffset);

        // Kindは未指定（Unspecified）としておく。
        DateTime result = DateTime.SpecifyKind(value: converted, kind: DateTimeKind.Unspecified);

        return result;
    }

    public static DateTime ConvertFromJapanToLocal(DateTime japanTime)
    {
        // Only the two base offsets matter and the input's Kind is ignored. With a local offset of
        // +1 hour, a Japan time of 18:00 becomes 18:00 + (1 - 9) = 10:00 local.
        return LSDateTime.ConvertTimeZone(japanTime, JapanTimeZone, LocalTimeZone);
    }

    public static DateTime ConvertFromLocalToJapan(DateTime localTime)
    {
        return LSDateTime.ConvertTimeZone(localTime, LocalTimeZone, JapanTimeZone);
    }

    /// <summary>
    /// あるタイムゾーンにおける時刻を別のタイムゾーンにおける時刻に変換する。
    /// </summary>
    /// <param name="datetime">変換対象の時刻</param>
    /// <param name="srcTimeZone">datetimeで指定した時刻のタイムゾーン</param>
    /// <param name="dstTimeZone">変換したい時刻のタイムゾーン</param>
    /// <returns>dstTimeZoneに変換された時刻</returns>
    public static DateTime ConvertTimeZone(DateTime datetime, TimeZoneInfo srcTimeZone, TimeZoneInfo dstTimeZone)
    {
        // 変換元と変換先のタイムゾーンのオフセット差を加える。
        datetime = datetime.Add(dstTimeZone.BaseUtcOffset - srcTimeZone.BaseUtcOffset);

        // Kindは未指定（Unspecified）としておく。
        DateTime result = DateTime.SpecifyKind(value: datetime, kind: DateTimeKind.Unspecified);

        return result;
    }

    /// <summary>
    /// DateTimeから月日・時刻の抽出をするメソッド
    /// </summary>
    /// <param name="dateTime">抽出元となるDateTimeオブジェクト</param>
    /// <param name="month">月を格納するint型の出力引数</param>
    /// <param name="day">日を格納するint型の出力引数</param>
    /// <param name="hour">時刻を格納するint型の出力引数</param>
    public static void ExtractYearMonthDayFromDateTime0HourAs24Hour(DateTime dateTime, out int month, out int day, out int hour)
    {
        // 0時台については24時として処理をする必要がある。
        if (dateTime.Hour != 0)
        {
            // 0時台ではない場合は対象の時間より処理をする。
            month = dateTime.Month;
            day = dateTime.Day;
            // Minutes and seconds are dropped in both branches; 13:45 gives hour 13 on the same
            // day.
            hour = dateTime.Hour;
        }
        else
        {
            // 0時である場合は、0時はその前日の24時と等しいとして処理をする。
            DateTime compensatedDateTIme = dateTime.AddDays(-1);    // 前日に丸める。

            // Stepping back one day handles month ends: 00:30 on the first of a month yields the
            // previous month's last day and hour 24.
            month = compensatedDateTIme.Month;
            day = compensatedDateTIme.Day;
            hour = 24;
        }
    }
}
