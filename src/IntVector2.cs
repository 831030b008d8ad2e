/*
 * Mutable integer 2D point compared by value, usable as a dictionary or set key. The + and -
 * operators return new instances.
 */
using UnityEngine;

public class IntVector2 
{
	public int x;
	public int y;
	
	public IntVector2(int _x, int _y)
	{
		x = _x;
		y = _y;
	}
	
	public override int GetHashCode()
	{
		// XOR gives equal points equal hashes. (1,2) and (2,1) both give 3, and Equals tells them
		// apart.
		return x ^ y;
	}
	
	public override bool Equals(System.Object obj)
	{
		if (obj == null)
		{
			return false;
		}
		
		IntVector2 p = obj as IntVector2;
		if ((System.Object)p == null)
		{
			return false;
		}
		
		return (x == p.x) && (y == p.y);
	}
	
	public bool Equals(IntVector2 p)
	{
		if ((object)p == null)
		{
			return false;
		}
		
		return (x == p.x) && (y == p.y);
	}
	
	public static IntVector2 operator+(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x+b.x, a.y+b.y);
	}
	
	public static IntVector2 operator-(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x-b.x, a.y-b.y);
	}
}
