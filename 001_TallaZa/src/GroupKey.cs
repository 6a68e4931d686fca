/*
 * A two-integer key value that is equal when both RouteType and GroupType match.
 */
using System;


public struct MissionGroupKey : IEquatable<MissionGroupKey>
{
	
	public MissionGroupKey(int routeType, int groupType)
		: this()
	{
		RouteType = routeType;
		GroupType = groupType;
	}
	
	public int RouteType { get; set; }
	public int GroupType { get; set; }

	public bool Equals(MissionGroupKey other)
	{
		return RouteType == other.RouteType && GroupType == other.GroupType;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		if (ReferenceEquals(this, obj))
		{
			return true;
		}

		if (obj.GetType() != typeof(MissionGroupKey))
		{
			return false;
		}

		var other = (MissionGroupKey)obj;
		return Equals(other);
	}

	public override int GetHashCode()
	{
		// int.GetHashCode returns the value itself, so key (1, 2) hashes to 1 ^ 2 = 3, and equal
		// keys always give equal hashes.
		return RouteType.GetHashCode() ^ GroupType.GetHashCode();
	}
}
