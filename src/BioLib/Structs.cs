/*
 * An empty class with only a parameterless constructor.
 */
using System.Windows.Forms;

namespace BioLib
{
	public class Structs
	{
		public Structs()
		{
		}
	}
}
