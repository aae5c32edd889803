/*
 * Keeps the characters read from a YAML resource, keyed by name; each Initialize replaces the
 * whole map, and GetDataFor throws ArgumentException for a null or unknown name.
 */
using System;
using System.Collections.Generic;
using core;

namespace player
{
	/// <summary>
	/// The characters of the players YAML (a Resources path), by name.
	/// </summary>
	public static class CharacterDataLoader
	{
		/// <summary>
		/// Starts empty, so any lookup before Initialize throws.
		/// </summary>
		private static Dictionary<string, CharacterData> characters_s = new Dictionary<string, CharacterData>();

		public static void Initialize(string yamlPath)
		{
			characters_s = YamlHandler.LoadYamlResource<Dictionary<string, CharacterData>>(yamlPath);
		}

		public static CharacterData GetDataFor(string character)
		{
			CharacterData data;
			if (character == null || !characters_s.TryGetValue(character, out data))
			{
				throw new ArgumentException("No character named " + character + " in the players YAML.");
			}

			return data;
		}
	}
}
