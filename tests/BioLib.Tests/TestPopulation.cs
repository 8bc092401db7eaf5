/*
 * Wraps the protected Initialize overloads and ConvertCurrentToHistory of Population in public
 * methods, so tests can build populations from an XML file, delimited text, an XPath node,
 * coordinate arrays or a uniform random seed. Load writes an XML string to a temp file through
 * Write and then loads it as a current population with spatial sorting on. PopXml builds that
 * string from space-separated rows, and AssertSpatialOrder checks the order that results.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Xunit;

namespace BioLib.Tests
{
	// a caller's subclass of Population: it reaches the protected loaders as a user of the library would
	public class TestPopulation : Population
	{
		/// <summary>
		/// three individuals where b and c share x 10, so y breaks the tie: the expected spatial
		/// order is c (y 20), then b (y 30), then a (x 40).
		/// </summary>
		public static readonly string Sample=PopXml("a 40 10 3 M 50.5", "b 10 30 7 F 60", "c 10 20 2 M 45");

		public void LoadXML(string file, bool isHistory, bool spatialSort)
		{
			Initialize(file, isHistory, spatialSort);
		}

		public void LoadText(string file, int numHeaderRows, string delimiter)
		{
			Initialize(file, numHeaderRows, delimiter, false);
		}

		public void LoadNode(XPathNavigator nav, XmlDocument doc, bool spatialSort)
		{
			Initialize(nav, doc, spatialSort);
		}

		public void Create(string name, int[] x, int[] y, int width, int height)
		{
			Initialize(name, x, y, width, height);
		}

		public void Seed(string name, long n, int width, int height)
		{
			Initialize(name, n, SpatialSeedMethods.SpatialSeedMethodsEnum.UniformRandom, width, height);
		}

		public void CurrentToHistory()
		{
			ConvertCurrentToHistory();
		}

		// GetSpatialSorted orders the individuals by x, then y, and each knows its place in that order
		public static void AssertSpatialOrder(Population p)
		{
			for (long i=0;i<p.NumIndividuals();i++)
			{
				long at=p.GetSpatialSorted(i);

				Assert.Equal(i, p.GetIndividual(at).GetSpatialIndex());
				if (i>0)
				{
					long before=p.GetSpatialSorted(i-1);
					// equal x falls back to y, and an equal y also passes, so two individuals at
					// the same position do not fail the check.
					Assert.True(p.GetX(before)<p.GetX(at) || (p.GetX(before)==p.GetX(at) && p.GetY(before)<=p.GetY(at)));
				}
			}
		}

		public static TestPopulation Load(string xml)
		{
			TestPopulation p=new TestPopulation();

			p.LoadXML(Write(xml), false, true);
			return p;
		}

		public static string Write(string contents)
		{
			string file=Path.GetTempFileName();

			File.WriteAllText(file, contents);
			return file;
		}

		// rows of "name x y age sex weight"
		public static string PopXml(params string[] rows)
		{
			string s="<Population Name=\"Ponds\"><Bounds><X>100</X><Y>50</Y></Bounds>"
				+"<PopulationVariables><Density Type=\"2\">1.5</Density><Site Type=\"3\">north</Site></PopulationVariables>"
				+"<IndividualVariables><Age Type=\"1\"/><Sex Type=\"3\"/><Weight Type=\"2\"/></IndividualVariables><IndividualList>";
			foreach (string row in rows)
			{
				// each row needs six space-separated fields, or v[5] throws
				// IndexOutOfRangeException; the values are pasted into the XML unescaped.
				string[] v=row.Split(' ');
				s+="<Individual Name=\""+v[0]+"\"><X>"+v[1]+"</X><Y>"+v[2]+"</Y><Age>"+v[3]+"</Age><Sex>"+v[4]+"</Sex><Weight>"+v[5]+"</Weight></Individual>";
			}
			return s+"</IndividualList></Population>";
		}
	}
}
