using System;
using System.IO;
using System.Text;
using shared;
using UnityEngine;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace core
{
	/// <summary>
	/// Use this class for loading/saving YAML files.
	/// <para>NOTE: This does not include the file extension in loadFilePath.</para>
	/// </summary>
	public static class YamlHandler
	{
		//because building these is kinda slow
		private static IDeserializer yamlDeserializer_s;
		/// <summary>
		/// Both use PascalCase naming, so YAML keys must be the PascalCase form of the member
		/// names.
		/// </summary>
		private static ISerializer yamlSerializer_s;

		static YamlHandler()
		{
			yamlDeserializer_s = new DeserializerBuilder()
				.WithNamingConvention(new PascalCaseNamingConvention())
				.Build();

			yamlSerializer_s = new SerializerBuilder()
				.WithNamingConvention(new PascalCaseNamingConvention())
				.Build();
		}

		/// <summary>
		/// Load a .yaml file.
		/// </summary>
		/// <param name="filePath">The file's full path.</param>
		/// <typeparam name="T">The base type for the yaml file, i.e. the thing it will construct.</typeparam>
		public static T LoadYaml<T>(string filePath)
		{
			// Logs the path, then rethrows the original exception, so callers still see the
			// failure.
			try
			{
				using (var reader = new StreamReader(filePath))
				{
					return yamlDeserializer_s.Deserialize<T>(reader);
				}
			}
			catch (Exception)
			{
				Logger.Error("Could not load " + filePath);
				throw;
			}
		}
		/// <summary>
		/// Load a .yaml file, from EITHER AN UNCOMPRESSED TEXTASSET INSIDE A RESOURCES FOLDER OR FROM THE ASSET PATH.
		/// This is unavoidable to enable modding, and we do not use Resources in the gameplay code anyway.
		/// </summary>
		/// <param name="fileResourcesPath">A file path pointing to the uncompressed textAsset in a Resources folder.</param>
		/// <typeparam name="T">The base type for the yaml file, i.e. the thing it will construct.</typeparam>
		public static T LoadYamlResource<T>(string fileResourcesPath)
		{
			try
			{
				// If no asset comes back, reading .text throws and is logged and rethrown like any
				// other failure.
				var asset = ResourceLoader.Get<TextAsset>(fileResourcesPath, false);
				using (var reader = new StringReader(asset.text))
				{
					return yamlDeserializer_s.Deserialize<T>(reader);
				}
			}
			catch (Exception)
			{
				Logger.Error("Could not load " + fileResourcesPath);
				throw;
			}
		}
        /// <summary>
        /// Load a .yaml file, from a TextAsset YAML file, perhaps found in a resources folder.
        /// This is unavoidable to enable modding, and we do not use Resources in the gameplay code anyway.
        /// </summary>
        /// <param name="yamlTextAsset"> A TextAsset YAML file, perhaps a Resources asset.</param>
        /// <typeparam name="T">The base type for the yaml file, i.e. the thing it will construct.</typeparam>
		public static T LoadYamlResource<T>(TextAsset yamlTextAsset)
		{
			try
			{
				using (var reader = new StringReader(yamlTextAsset.text))
				{
					return yamlDeserializer_s.Deserialize<T>(reader);
				}
			}
			catch (Exception)
			{
				Logger.Error("Could not load " + yamlTextAsset.name);
				throw;
			}
		}

		/// <summary>
		/// Saves a .yaml file.
		/// </summary>
		/// <param name="outputPath">The output full file path.</param>
		/// <typeparam name="T">Same as above.</typeparam>
		public static void SaveYaml<T>(T thingToSave, string outputPath)
		{
			try
			{
				// Serializes fully in memory before writing. A serializer exception therefore
				// leaves an existing file untouched, while a successful save overwrites it.
				var stringBuilder = new StringBuilder();
				using (var writer = new StringWriter(stringBuilder))
				{
					yamlSerializer_s.Serialize(writer, thingToSave);
					File.WriteAllText(outputPath, stringBuilder.ToString());
				}
			}
			catch
			{
				Logger.Error("Could not save something to YAML.");
				throw;
			}
		}
	}
}
