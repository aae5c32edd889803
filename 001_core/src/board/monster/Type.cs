/*
 * Maps Types values, or their string names, to icon resource paths, icon textures and background
 * colours. Icon paths are built on first request and cached in a static dictionary. The string
 * overloads parse the name with Enum.Parse. The icon overload lets a parse failure throw, while
 * the colour overload returns Color.clear instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace board.monster {
	public static class Type {
		private static Dictionary<Types, string> typeIconResourcePaths_s = new Dictionary<Types, string>();

		public static string IconResourcesPath(this Types type) {

			if (!typeIconResourcePaths_s.ContainsKey(type)) {
				// Types.Fire, for example, becomes "Monster/shared/typeFire", and later calls
				// return the cached string.
				typeIconResourcePaths_s.Add(type, string.Format("Monster/shared/type{0}", type.ToString()));
			}

			return typeIconResourcePaths_s[type];
		}

		public static string IconResourcesPath(string typeString) {
			Types type = (Types)System.Enum.Parse(typeof(Types), typeString);
			return IconResourcesPath(type);
		}

		public static void SetTypeIcon(RawImage output, string typeName) {
			output.texture = shared.ResourceLoader.Get<Texture2D>(IconResourcesPath(typeName), true);
		}
		
		public static Color32 GetBGColor(this Types type) {
			if (type == Types.Fire) {
				return new Color32(255, 178, 178, 255);
			}
			else if (type == Types.Ice) {
				return new Color32(229, 241, 255, 255);
			}
			else if (type == Types.Water) {
				return new Color32(178, 204, 255, 255);
			}
			else if (type == Types.Art) {
				return new Color32(255, 178, 242, 255);
			}
			else if (type == Types.Social) {
				return new Color32(255, 248, 178, 255);
			}
			else if (type == Types.Thrill) {
				return new Color32(255, 215, 178, 255);
			}
			else if (type == Types.Calm) {
				return new Color32(209, 209, 209, 255);
			}
			else if (type == Types.Food) {
				return new Color32(210, 242, 169, 255);
			}
			else { //Only for wild type. In case where wild and regular types are combined.
				return new Color32(32, 32, 32, 255);
			}
		}

		public static Color32 GetBGColor(string typeString) {
			try {
				Types t = (Types)System.Enum.Parse(typeof(Types), typeString);
				return GetBGColor(t);
			}
			catch {
				return Color.clear;
			}
		}
	}
}
