/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.IO;

namespace LegacySystem
{
	namespace IO
	{
		public class File
		{
			public File () {}
		}
	}
}
