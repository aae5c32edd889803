using System;
using System.Collections.Generic;

namespace core.random
{
	/// <summary>
	/// Convenience class for selecting an outcome of type T.
	/// </summary>
	/// <typeparam name="T">Type of outcome to select.</typeparam>
	public class RandomSelector<T>
	{
		/// <summary>
		/// Contains a Chance and an Outcome, modeling a percentage chance to select an object.
		/// </summary>
		public struct RandomElement
		{
			public RandomElement(double chance, T outcome)
			{
				Chance = chance;
				Outcome = outcome;
			}
			public double Chance { get; private set; }
			public T Outcome { get; private set; }
		}
		
		/// <summary>
		/// Add a chance of selecting outcome.
		/// </summary>
		/// <param name="chance">The chance to select the outcome. Should sum to one over all the outcomes.</param>
		/// <param name="outcome">The thing to select.</param>
		public void Add(double chance, T outcome)
		{
			// Zero and negative chances are rejected. There is no upper bound, and the weights are
			// relative to their sum.
			if (chance <= 0)
			{
				throw new ArgumentException("Cannot have a 0% or less chance of selecting with RandomSelector.");
			}
			
			sumOfChances += chance;
			outcomes.Add(new RandomElement(chance, outcome));
		}

		/// <summary>
		/// Returns something selected according to Chance percentages.
		/// </summary>
		/// <returns>What the RandomSelector selected.</returns>
		public T Select()
		{
			if (outcomes.Count == 0)
			{
				throw new InvalidOperationException("No random outcomes have been added yet.");
			}
			// float.Epsilon is the smallest positive float, so almost any rounding in the sum logs
			// this warning, even though selection still works.
			if (Math.Abs(sumOfChances - 1d) > float.Epsilon)
			{
				Logger.Warning("SumOfChances sums to " + sumOfChances + ", not 1. Was this intended?");
			}

			// Weighted pick. Example: chances 0.2 and 0.8 with selection 0.5: 0.5-0.2=0.3 stays at
			// or above 0, then 0.3-0.8<0 picks the second outcome.
			double selection = Random.Range(0d, sumOfChances);
			for (int i = 0; i < outcomes.Count; ++i)
			{
				selection -= outcomes[i].Chance;
				if (selection < 0)
				{
					// Only a result below zero selects, so an outcome's range is [start,
					// start+chance).
					return outcomes[i].Outcome;
				}
			}

			//if it hits here, something bad happened.
			return outcomes[outcomes.Count - 1].Outcome;
		}

		/// <summary>
		/// Running total of every added chance. It is never reduced.
		/// </summary>
		private double sumOfChances;
		private List<RandomElement> outcomes = new List<RandomElement>();
	}
}
