namespace core.random {
	/// <summary>
	/// Seeds core.Random for the length of a using block, then puts back the sequence it had.
	/// </summary>
	public class RandomTemp : System.IDisposable {
		System.Random previousGenerator;

		public RandomTemp(int seed) {
			previousGenerator = Random.generator_s;
			Random.SetSeed(seed);
		}

		public void Dispose() {
			Random.generator_s = previousGenerator;
		}
	}
}
