// Stand-in for the maker's BMCommon library: the sound device writes "sound: NAME" on standard
// output, and a line mesh is an empty Mesh, as nothing is drawn.
using System;
using UnityEngine;

namespace BMCommon
{
	public enum LineOffset
	{
		Centered,
	}

	public static class BMSoundHelper
	{
		public static void Play(string name, bool loop, float volume)
		{
			Console.WriteLine("sound: " + name);
		}
	}

	public static class BMTool
	{
		public static Mesh CreateLineMesh(Vector3[] points, float width, float textureScale, bool closed, bool smooth, LineOffset offset)
		{
			return new Mesh();
		}
	}
}
