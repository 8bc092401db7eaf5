/*
 * Loads a population from comma-delimited text or from XML, optionally appends history files,
 * prints a summary, then runs the optional circle counts, criterion count and XML save. All
 * arguments are parsed before any file is read, so a malformed option exits with 2 and touches
 * nothing. A population or history that fails to load exits with 1, and success exits with 0. The
 * file extension picks the text or XML loader, for the population and for the history.
 */
using System;
using System.Collections;
using System.IO;
using BioLib;

namespace BioLibExample
{
	// the example's own subclass: Population's loaders are meant for a caller's subclass
	public class ExamplePopulation : Population
	{
		// comma-delimited text whose first line names the columns, population XML otherwise
		public static bool IsText(string file)
		{
			// GetExtension keeps the dot, so "data.CSV" gives ".csv" after ToLower; a file with no
			// extension gives an empty string and is read as XML.
			string ext=Path.GetExtension(file).ToLower();

			return ext==".csv" || ext==".txt";
		}

		public bool Load(string file)
		{
			// Neither loader's result is used here, so success is judged afterwards by
			// Initialized.
			if (IsText(file))
				Initialize(file, 0, ",", false);
			else
				Initialize(file, false, true);
			return Initialized();
		}
	}

	public class Program
	{
		const string Usage="usage: BioLibExample.exe POPULATION [HISTORY ...] [--circle X Y RADIUS] [--criteria \"TEXT\"] [--save FILE]";

		public static int Main(string[] args)
		{
			ArrayList history=new ArrayList();
			int[] circle=null;
			string criteria=null;
			string save=null;
			int i;

			if (args.Length==0)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			try
			{
				// Index 0 is always the population file, so options start at 1. Each option steps
				// i past its own values with ++i, and any other argument, an unknown option
				// included, becomes a history file: "pop.xml h1.xml --circle 5 5 3" gives history
				// ["h1.xml"] and circle {5, 5, 3}.
				for (i=1;i<args.Length;i++)
				{
					switch (args[i])
					{
						case "--circle":
							circle=new int[] {Convert.ToInt32(args[++i]), Convert.ToInt32(args[++i]), Convert.ToInt32(args[++i])};
							break;
						case "--criteria":
							criteria=args[++i];
							break;
						case "--save":
							save=args[++i];
							break;
						default:
							history.Add(args[i]);
							break;
					}
				}
			}
			catch (SystemException) // an option without its values, or a circle that isn't in whole numbers
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}

			ExamplePopulation pop=new ExamplePopulation();
			if (!pop.Load(args[0]))
			{
				Console.Error.WriteLine("Could not load the population "+args[0]);
				return 1;
			}
			if (history.Count>0)
			{
				string[] files=(string[])history.ToArray(typeof(string));
				// Only the first history file's extension is checked, and its format is assumed
				// for every history file.
				bool loaded=ExamplePopulation.IsText(files[0]) ? pop.AddHistoryText(files, 0, ",", null) : pop.AddHistoryXML(files, null);
				if (!loaded)
				{
					Console.Error.WriteLine("Could not load the history");
					return 1;
				}
			}

			Console.WriteLine("Population: "+pop.Name());
			Console.WriteLine("Individuals: "+pop.NumIndividuals());
			Console.Write("Individual variables:");
			for (i=0;i<pop.NumAdditionalVars();i++)
				Console.Write(" "+pop.GetAdditionalVarName(i));
			Console.WriteLine();
			// The tests show NumTimeStepsSimulated is -1 with no history, so Math.Max reports at
			// least one step.
			Console.WriteLine("Time steps: "+Math.Max(1, pop.NumTimeStepsSimulated()));

			if (circle!=null)
			{
				Console.WriteLine("In the circle now: "+pop.FindIndividualCountAtLocation(circle[0], circle[1], circle[2]));
				// An end step of -1 counts every history step and then the current population as
				// well, as the location tests show.
				Console.WriteLine("In the circle over the history and now: "+pop.FindIndividualCountAtLocationHistoryTotal(0, -1, circle[0], circle[1], circle[2]));
			}
			if (criteria!=null)
			{
				IndividualCriteriaList crit=new IndividualCriteriaList();
				// BuildCriteria returns -1 when every text builds and the index of the first bad
				// one otherwise, so any value of 0 or more means the text was rejected.
				if (crit.BuildCriteria(pop, criteria)>=0)
					Console.WriteLine("The criterion is not valid: "+criteria);
				else
				{
					long count=0;
					// Criterion 0 is the only one, because it was built from the single criteria
					// string.
					for (long j=0;j<pop.NumIndividuals();j++)
						if (pop.TestIndividualAgainstCriteria(j, 0, crit))
							count++;
					Console.WriteLine("Meeting the criterion: "+count);
				}
			}
			if (save!=null)
				Console.WriteLine(pop.ToXML(save));
			return 0;
		}
	}
}
