/*
 * Tests PopulationHistory. Each step is filled with individual counts, positions, names and
 * variables. CheckValid names the first step whose X data is unset, or returns "" when every step
 * is filled. AddTimeSteps appends empty steps, or with true inserts them before the existing steps
 * and shifts those later. ToXML writes each step as comma-joined lists. The XPath constructor
 * reads these back, typed when a type list is given.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Xunit;

namespace BioLib.Tests
{
	public class PopulationHistoryTests
	{
		// a step of two individuals, a and b, at (step, 1) and (step, 2)
		static void Fill(PopulationHistory h, long step)
		{
			h.SetNumIndividuals(step, 2);
			for (int i=0;i<2;i++)
			{
				// Variable 0 is step*10 + i, so b in step 1 has 11.
				h.SetData(step, i, (int)step, i+1);
				h.SetName(step, i, i==0 ? "a" : "b");
				h.SetVariable(step, i, 0, step*10+i);
				h.SetVariable(step, i, 1, i==0 ? "M" : "F");
			}
		}

		[Fact]
		public void FillsTimeStepsAndAddsStepsAfterAndBefore()
		{
			PopulationHistory h=new PopulationHistory(2, new string[] {"Age", "Sex"});

			// A history created with 2 steps reports step 0 until that step's data is set, then
			// step 1.
			Assert.Equal("X Not initialized for time step 0", h.CheckValid());
			Fill(h, 0);
			Assert.Equal("X Not initialized for time step 1", h.CheckValid());
			Fill(h, 1);
			Assert.Equal("", h.CheckValid());
			Assert.Equal(2, h.GetNumIndividuals(1));
			Assert.Equal("b", h.GetName(1, 1));
			Assert.Equal(11L, h.GetVar(1, 1, 0));

			// Appending leaves steps 0 and 1 in place, which is why GetX(1, 0) is still 1, and the
			// new step 2 starts unset.
			h.AddTimeSteps(1);
			Assert.Equal(3, h.GetNumTimeSteps());
			Assert.Equal("X Not initialized for time step 2", h.CheckValid());
			Assert.Equal(1, h.GetX(1, 0));
			Fill(h, 2);
			// Inserting two steps moves the old steps 0 to 2 into positions 2 to 4. The old step 0
			// has b at x 0, and the old step 1 has x 1. The new steps 0 and 1 are unset.
			h.AddTimeSteps(2, true);
			Assert.Equal(5, h.GetNumTimeSteps());
			Assert.Equal("X Not initialized for time step 0", h.CheckValid());
			Assert.Equal(0, h.GetX(2, 1));
			Assert.Equal(1, h.GetX(3, 0));
			Assert.Equal("F", h.GetVar(3, 1, 1));
			Assert.Equal(1, h.GetIndexFromName(3, "b"));
			Assert.Equal(-1, h.GetIndexFromName(3, "z"));
		}

		[Fact]
		public void WritesXmlAndReadsItBack()
		{
			PopulationHistory h=new PopulationHistory(2, new string[] {"Age", "Sex"});
			XmlDocument doc=new XmlDocument();
			XmlElement e=doc.CreateElement("History");

			Fill(h, 0);
			Fill(h, 1);
			// The null Sex is written as an empty value and read back as "".
			h.SetVariable(1, 0, 1, null);
			h.ToXML(doc, e);
			doc.AppendChild(e);
			// A step lists names, X, Y and then each variable, each as comma-separated values in
			// individual order. Step 0's Age values are 0 and 1.
			Assert.Contains("<VariableName>Sex</VariableName><TimeStep><Name>a,b</Name><X>0,0</X><Y>1,2</Y><AdditionalVar>0,1</AdditionalVar>", e.OuterXml);
			XPathNodeIterator iter=doc.CreateNavigator().Select("History");
			iter.MoveNext();
			PopulationHistory read=new PopulationHistory(iter, new DataTypes.DataTypesEnum[] {DataTypes.DataTypesEnum.LongData, DataTypes.DataTypesEnum.StringData});
			Assert.Equal("", read.CheckValid());
			Assert.Equal(2, read.GetNumTimeSteps());
			Assert.Equal("Sex", read.GetVarName(1));
			Assert.Equal(2, read.GetY(1, 1));
			Assert.Equal(11L, read.GetVar(1, 1, 0));
			Assert.Equal("", read.GetVar(1, 0, 1));
			// GetVarArray returns every variable of individual 1 in step 0, typed: 1L and "F".
			Assert.Equal(new object[] {1L, "F"}, read.GetVarArray(0, 1));

			// without a type list the values are read as text
			iter=doc.CreateNavigator().Select("History");
			iter.MoveNext();
			Assert.Equal("11", new PopulationHistory(iter, null).GetVar(1, 1, 0));
		}

		[Fact]
		public void WritesAStepWithNoIndividualsAndAddsStepsToAHistoryReadWithoutVariables()
		{
			// A null name list gives a history with no variables.
			PopulationHistory h=new PopulationHistory(2, null);
			XmlDocument doc=new XmlDocument();
			XmlElement e=doc.CreateElement("History");

			h.SetNumIndividuals(0, 1);
			h.SetData(0, 0, 4, 5);
			// A step with zero individuals is written, read back as valid with a count of 0, and
			// further steps can be appended to it.
			h.SetNumIndividuals(1, 0);
			h.ToXML(doc, e);
			doc.AppendChild(e);
			XPathNodeIterator iter=doc.CreateNavigator().Select("History");
			iter.MoveNext();
			PopulationHistory read=new PopulationHistory(iter, null);
			Assert.Equal("", read.CheckValid());
			Assert.Equal(1, read.GetNumIndividuals(0));
			Assert.Equal(0, read.GetNumIndividuals(1));
			read.AddTimeSteps(1);
			Assert.Equal(3, read.GetNumTimeSteps());
			Assert.Equal(5, read.GetY(0, 0));
		}
	}
}
