/*
 * Wraps System.Random and keeps its seed so a sequence can be replayed; assigning Seed rebuilds
 * the generator from the start.
 */
using System;

public class RandomGenerator {
	private int mSeed;
	private Random mRandom;
	public RandomGenerator() {
		// Seeds fall between 0 and 1000, taken from Unity's global random value.
		int seed = (int)(1000 * UnityEngine.Random.value);
		InitRandom(seed);
	}
	
	public RandomGenerator(int seed) {
		InitRandom(seed);
	}
	
	public int Seed {
		get { return mSeed;	}
		set { InitRandom(value); }
	}
	
	public void Reset() {
	}
	
	public int Range(int min, int max) {
		// The upper bound max is exclusive.
		return mRandom.Next(min, max);
	}
	
	public float Range(float min, float max) {
		float diff = max - min;
		// NextDouble is below 1, so results lie in [min, max).
		return (float)mRandom.NextDouble() * diff + min;
	}
	
	//--private--
	
	void InitRandom(int seed) {
		mSeed = seed;
		mRandom = new Random(seed);	
	}
}
