using UnityEngine;
using System;

public class RandomNumberGenerator
{

	static private System.Random _rnd;

	public RandomNumberGenerator ()
	{
	}

	static public int GetRandomInt (int min = 0, int max = int.MaxValue)
	{
		if (_rnd == null) 
		{
			_rnd = new System.Random ();
		}
		// Next excludes max, so GetRandomInt(0, 5) returns 0 to 4; max must not be below min.
		return _rnd.Next (min, max);
	}

	static public float GetRandomFloat(float min = 0.0f, float max = float.MaxValue)
	{
		float result = min;

		if (_rnd == null) 
		{
			_rnd = new System.Random ();
		}

		if(max != min)
		{
			// Result scale is 2 raised to a random exponent, then wrapped by the range width, so
			// values are not spread evenly between min and max. The base is not negative, so the
			// wrapped value never falls below min.
			result = (float)(_rnd.NextDouble () * Math.Pow(2.0f, _rnd.Next(-126, 128))) % (max - min) + min;
		}
		return result;
	}
}
