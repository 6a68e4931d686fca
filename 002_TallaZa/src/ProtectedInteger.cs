/*
 * Keeps an int in memory as two random parts whose sum is the value, so neither stored field holds
 * the plain number. Set splits a value using a per-thread Random, which is seeded from one shared
 * generator under a lock, and Get adds the parts back. Every operator and conversion reads values
 * with Get and returns a new instance instead of changing an existing one. Equality and hashing
 * use the summed value, not the parts.
 */
using UnityEngine;
using System;

public struct ProtectedInteger
{
	private volatile int i1;
	private volatile int i2;
	
	private static readonly System.Random seedRandom;
	
	/// <summary>
	/// Each thread gets its own generator, created lazily in Set, so threads never share one
	/// System.Random instance; only the seeding generator needs the lock.
	/// </summary>
	[ThreadStatic]
	private static volatile System.Random random;
	
	public ProtectedInteger(int i)
	{
		i1 = 0;
		i2 = 0;
		Set(i);
	}
	
	static ProtectedInteger()
	{
		seedRandom = new System.Random();
	}
	
	public void Set(int i)
	{
		if (null == random)
		{			
            int seed=0;
            lock (seedRandom)
            {
                seed = seedRandom.Next();
            }
			random = new System.Random(seed);
		}
		
		// i1 is drawn between 0 and i with the upper bound excluded, and Next(0, 0) gives 0, so i
		// - i1 cannot overflow. Example: Set(10) may give i1 = 7 and i2 = 3; Set(-5) may give i1 =
		// -2 and i2 = -3.
		if(i < 0)
		{		
			i1 = random.Next(i, 0);
		}
		else
		{
			i1 = random.Next(0, i);
		}
		
		i2 = i - i1;
	}
	
	public int Get()
	{
		return i1 + i2;
	}
	
	public override bool Equals(object obj)
	{
		if (ReferenceEquals(null, obj))
		{
			return false;
		}
		
		if (ReferenceEquals(this, obj))
		{
			return true;
		}
		
		if (obj.GetType() != typeof(ProtectedInteger))
		{
			return false;
		}
		
		var pi = (ProtectedInteger)obj;
		return this == pi;
	}
	
	public override int GetHashCode()
	{ 
		return Get().GetHashCode();
	}
	
	public override string ToString()
	{
		return Get().ToString();
	}
		
	public static implicit operator int(ProtectedInteger pi)
	{
		return pi.Get();
	}
		
	public static implicit operator ProtectedInteger(int i)
	{
		return new ProtectedInteger(i);
	}
	
	public static ProtectedInteger operator +(ProtectedInteger pi1, ProtectedInteger pi2)
	{
		return new ProtectedInteger(pi1.Get() + pi2.Get());
	}
	
	public static ProtectedInteger operator +(ProtectedInteger pi, int i)
	{
		return new ProtectedInteger(pi.Get() + i);
	}
	
	public static ProtectedInteger operator +(int i, ProtectedInteger pi)
	{
		return new ProtectedInteger(i + pi.Get());
	}

	public static ProtectedInteger operator ++(ProtectedInteger pi)
	{
		return new ProtectedInteger(pi.Get() + 1);
	}
	
	public static ProtectedInteger operator -(ProtectedInteger pi1, ProtectedInteger pi2)
	{
		return new ProtectedInteger(pi1.Get() - pi2.Get());
	}
	
	public static ProtectedInteger operator -(ProtectedInteger pi, int i)
	{
		return new ProtectedInteger(pi.Get() - i);
	}
	
	public static ProtectedInteger operator -(int i, ProtectedInteger pi)
	{
		return new ProtectedInteger(i - pi.Get());
	}

	public static ProtectedInteger operator --(ProtectedInteger pi)
	{
		return new ProtectedInteger(pi.Get() - 1);
	}
	
	public static bool operator ==(ProtectedInteger pi1, ProtectedInteger pi2)
	{
		return pi1.Get() == pi2.Get();
	}
	
	public static bool operator !=(ProtectedInteger pi1, ProtectedInteger pi2)
	{
		return !(pi1 == pi2);
	}
}
