namespace GalvoNex.DotNetExtensions
{
	// A named value, such as an option handed to a program or a detail of an exception.
	public class Argument
	{
		public Argument(string name, string value = null)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; set; }
		public string Value { get; set; }
	}
}
