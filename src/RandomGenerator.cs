using UnityEngine;

/// <summary>
/// Seeded deterministic random number generator (xorshift): the same seed always gives the same sequence,
/// so every player builds the same galaxy.
/// </summary>

public class RandomGenerator
{
	uint mState = 2463534242u;

	/// <summary>
	/// Start the sequence for this seed.
	/// </summary>

	public void SetSeed (uint seed)
	{
		// Scramble the seed so that close seeds (such as object ids) still give unrelated sequences
		uint s = seed + 0x9E3779B9u;
		s = (s ^ (s >> 16)) * 0x85EBCA6Bu;
		s = (s ^ (s >> 13)) * 0xC2B2AE35u;
		s ^= s >> 16;
		mState = (s != 0) ? s : 2463534242u;
	}

	uint Next ()
	{
		uint x = mState;
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		mState = x;
		return x;
	}

	/// <summary>
	/// Random value from 0 (included) to 1 (excluded).
	/// </summary>

	public float value { get { return (Next() >> 8) * (1f / 16777216f); } }

	/// <summary>
	/// Random integer from min (included) to max (excluded). Returns min if the range is empty.
	/// </summary>

	public int Range (int min, int max)
	{
		if (max <= min) return min;
		return min + (int)(Next() % (uint)(max - min));
	}

	/// <summary>
	/// Random value between min and max.
	/// </summary>

	public float Range (float min, float max) { return min + (max - min) * value; }
}
