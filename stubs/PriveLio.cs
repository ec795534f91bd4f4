// Stand-in for the maker's PriveLio library: a seeded random generator on System.Random, and an
// assert that writes its message to standard error.
using System;

namespace PriveLio
{
	public class MSRandom
	{
		readonly Random random;

		public MSRandom(long seed)
		{
			this.random = new Random((int)seed);
		}

		/// <summary>
		/// From 0 up to, not including, max.
		/// </summary>
		public int Next(int max)
		{
			return this.random.Next(max);
		}
	}
}

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Console.Error.WriteLine(message);
		}
	}
}
