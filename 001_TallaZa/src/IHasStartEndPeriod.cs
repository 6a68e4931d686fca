/*
 * Decides whether a moment lies inside an optional start–end window, where a missing bound leaves
 * that side open and both ends are inclusive.
 */
using System;

public interface IHasStartEndPeriod
{
    DateTime? StartDateTime { get; }
    DateTime? EndDateTime { get; }
}

public static class IHasStartEndPeriodExtension
{
    public static bool IsWithinValidPeriod(this IHasStartEndPeriod periodContainer)
    {
        return periodContainer.IsWithinValidPeriod(LSDateTime.LocalNow);
    }

    /// <summary>
    /// A null StartDateTime or EndDateTime skips that check, so with both null every time passes; a
    /// time exactly equal to either bound also passes.
    /// </summary>
    public static bool IsWithinValidPeriod(this IHasStartEndPeriod periodContainer, DateTime time)
    {
        if(periodContainer.StartDateTime != null)
        {
            if(time < periodContainer.StartDateTime.Value)
            {
                return false;
            }
        }

        if(periodContainer.EndDateTime != null)
        {
            if(time > periodContainer.EndDateTime.Value)
            {
                return false;
            }
        }

        return true;
    }
}
