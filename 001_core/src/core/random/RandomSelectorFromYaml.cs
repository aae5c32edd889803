using System.Collections.Generic;

namespace core.random
{
	public static class RandomSelectorFromYaml
	{
		/// <summary>
		/// Builds a RandomSelector from a YAML resource: a list of entries, each with a Chance and an Outcome.
		/// </summary>
		public static RandomSelector<T> CreateRandomSelectorFromYaml<T>(string fileResourcesPath)
		{
			var selector = new RandomSelector<T>();
			foreach (var element in YamlHandler.LoadYamlResource<List<RandomSelector<T>.RandomElement>>(fileResourcesPath))
			{
				selector.Add(element.Chance, element.Outcome);
			}
			return selector;
		}
	}
}
