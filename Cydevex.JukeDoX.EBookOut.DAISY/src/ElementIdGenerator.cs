namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// Hands out element ids for the whole book. One generator is shared by the NCC, SMIL and content
	/// files, so no two elements of the book get the same id.
	/// </summary>
	class ElementIdGenerator
	{
		private int count;

		public string GetElementId()
		{
			count++;
			return $"jdx_{count:00000}";
		}
	}
}
