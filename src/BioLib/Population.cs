/*
 * Keeps a set of individuals with integer x/y positions, the population-level and per-individual
 * variable definitions, and an optional history of earlier time steps. A population is built by
 * random seeding, from coordinate arrays, from an XML navigator or file, or from a delimited text
 * file. Each build path fills m_IndividualArray and then orders the index array m_SpatialSorted by
 * x, then y, so location queries can scan a contiguous run of ranks instead of every individual.
 * All coordinate reads go through four delegates, so sorting and searching use whatever positions
 * those delegates supply. History files are each loaded into a temporary Population and copied
 * into the PopulationHistory one time step at a time.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.Windows.Forms;


namespace BioLib
{

	/// <summary>
	/// Two numbering schemes are in use. An array index is a position in m_IndividualArray. A rank
	/// is a position in m_SpatialSorted. Each Individual stores its own rank through
	/// SetSpatialIndex, and every swap in the sort and move code updates both sides so that the two
	/// stay inverse to each other.
	/// </summary>
	public class Population
	{
		/// <summary>
		/// Starts false in the constructor. Each Initialize overload sets it from the outcome of
		/// its load, and Initialized() reports it to callers.
		/// </summary>
		protected bool m_Initialized;

		protected string m_Name;

		/// <summary>
		/// The logical count that bounds every loop in this class. Each load path allocates
		/// m_IndividualArray and m_SpatialSorted with exactly this length.
		/// </summary>
		protected long m_NumIndividuals;
		protected Individual[] m_IndividualArray;

		/// <summary>
		/// m_SpatialSorted[k] is the array index of the individual at rank k in ascending (x, then
		/// y) order. For example, [2, 0, 1] means individual 2 has the smallest x.
		/// </summary>
		protected long[] m_SpatialSorted;

		/// <summary>
		/// Landscape size. It is used to scale fractional coordinates in GetIndividualIndex(float,
		/// float, float) and is written to XML. The default when absent depends on the loader: 0
		/// from a navigator, 1000 from an XML file, and 2000 from a text file.
		/// </summary>
		protected int m_LandscapeBoundX;
		protected int m_LandscapeBoundY;

		/// <summary>
		/// Three parallel arrays hold the population-level variables, all of length m_NumPopVars.
		/// AddPopVar grows them one slot at a time, and DeletePopVar shrinks them.
		/// </summary>
		protected int m_NumPopVars;
		protected DataTypes.DataTypesEnum[] m_PopVarType;
		protected string[] m_PopVarName;
		protected object[] m_PopVars;

		/// <summary>
		/// Names and types of per-individual variables. Each Individual holds the values in the
		/// same positional order, so the variable index k refers to the same variable everywhere.
		/// </summary>
		protected DataTypes.DataTypesEnum[] m_AdditionalVarType;
		protected string[] m_AdditionalVarName;
		protected int m_NumAdditionalVars;

		/// <summary>
		/// Coordinate readers for the current population. Subclasses can replace them through
		/// SetXYPointersToOtherDelegates.
		/// </summary>
		protected GetXPointer      m_XFunctionPointer;
		protected GetYPointer      m_YFunctionPointer;

		/// <summary>
		/// Coordinate readers that take a time step. The default readers fall back to the current
		/// individuals when there is no history.
		/// </summary>
		protected GetXPointerHistory m_XFunctionPointerHistory;
		protected GetYPointerHistory m_YFunctionPointerHistory;

		/// <summary>
		/// Null when there is no history. Several history getters then answer from the current
		/// individuals instead.
		/// </summary>
		protected PopulationHistory m_History;

		/// <summary>
		/// Starts with no arrays, so queries only work after an Initialize overload,
		/// ModifyIndividualList or UpdatePopulationData has filled the individuals.
		/// </summary>
		public Population ()
		{
			m_Name = string.Empty;
			m_NumIndividuals = 0;
			m_NumPopVars = 0;
			m_NumAdditionalVars = 0;
			m_LandscapeBoundX = 0;
			m_LandscapeBoundY = 0;
			m_IndividualArray = null;
			m_SpatialSorted = null;
			m_History = null;
			this.SetXYPointersToDefault ();

			m_Initialized = false;
		}

		/// <summary>
		/// Creates numIndividuals individuals named by their array index ("0", "1", …) and places
		/// them with SeedSpatialLocations. That method's return value becomes m_Initialized, so an
		/// unsupported seed method leaves the arrays allocated but the population marked
		/// uninitialized.
		/// </summary>
		protected void Initialize(string popName, long numIndividuals, SpatialSeedMethods.SpatialSeedMethodsEnum spatialSeedMethod, int landscapeWidth, int landscapeHeight)
		{

			m_Name = popName;
			m_NumIndividuals = numIndividuals;

			m_NumPopVars = 0;
			m_NumAdditionalVars = 0;

			m_LandscapeBoundX = landscapeWidth;
			m_LandscapeBoundY = landscapeHeight;

			m_IndividualArray = new Individual[m_NumIndividuals];
			m_SpatialSorted = new long[m_NumIndividuals];

			for (long i = 0; i < m_NumIndividuals; i++)
				m_IndividualArray[i] = new Individual(i.ToString());

			m_History = null;

			this.SetXYPointersToDefault ();

			m_Initialized = this.SeedSpatialLocations(spatialSeedMethod, landscapeWidth, landscapeHeight);
		}

		/// <summary>
		/// Builds one individual per entry of x, taking the y value at the same position. Because
		/// x.Length sets the count, y must be at least as long as x.
		/// </summary>
		protected void Initialize(string popName, int[] x, int[] y, int landscapeWidth, int landscapeHeight)
		{
			
			m_Name = popName;
			m_NumIndividuals = x.Length;
			
			m_NumPopVars = 0;
			m_NumAdditionalVars = 0;
			
			m_LandscapeBoundX = landscapeWidth;
			m_LandscapeBoundY = landscapeHeight;
			
			m_IndividualArray = new Individual[m_NumIndividuals];
			m_SpatialSorted = new long[m_NumIndividuals];
			
			for (long i = 0; i < m_NumIndividuals; i++)
			{
				m_IndividualArray[i] = new Individual(i.ToString(), x[i], y[i], i);

				// Starts the rank array as the identity permutation, because the sort only
				// permutes what is already there.
				m_SpatialSorted[i] = i;
			}

			m_History = null;
			
			this.SetXYPointersToDefault ();

			// The sort updates stored ranks only for individuals it swaps. The loop after it
			// writes every individual's final rank explicitly.
			this.QuickSortIndexArray();
			for (long i = 0; i < m_NumIndividuals; i++)
				m_IndividualArray[m_SpatialSorted[i]].SetSpatialIndex(i);

			m_Initialized = true;
		}

		/// <summary>
		/// Reads a Population element through paths relative to Nav: Bounds/X, Bounds/Y,
		/// PopulationVariables, IndividualVariables, IndividualList/Individual and History. Missing
		/// bounds become 0.
		/// </summary>
		protected void Initialize(XPathNavigator Nav, XmlDocument doc, bool spatialSort)
		{
			m_Name = Nav.GetAttribute("Name", "");


			// Load the bounds
			string var;

			XPathNodeIterator nodeIterator = Nav.Select("Bounds/X");
			if (nodeIterator.MoveNext())
			{
				m_LandscapeBoundX = Convert.ToInt32(nodeIterator.Current.Value);
			}
			else
				m_LandscapeBoundX = 0;
			
			nodeIterator = Nav.Select("Bounds/Y");
			if (nodeIterator.MoveNext())
			{
				m_LandscapeBoundY = Convert.ToInt32(nodeIterator.Current.Value);
			}
			else
				m_LandscapeBoundY = 0;

			
			nodeIterator = Nav.Select("IndividualList/Individual");
			// With no Individual elements the method returns before setting m_Initialized, so it
			// keeps its constructor value of false.
			if (nodeIterator.Count == 0)
				return;
			m_NumIndividuals =  nodeIterator.Count;
			
			m_IndividualArray = new Individual[m_NumIndividuals];
			m_SpatialSorted = new long[m_NumIndividuals];

			m_NumPopVars = 0;
			
			nodeIterator = Nav.Select("PopulationVariables");
			// Only a single PopulationVariables element is read. Each child element's name becomes
			// the variable name, its Type attribute the type (string when missing), and its text
			// the value.
			if (nodeIterator.Count == 1)
			{
				nodeIterator.MoveNext();
				XPathNavigator NavRoot = nodeIterator.Current.Clone();
				
				if (NavRoot.HasChildren)
				{
					nodeIterator = NavRoot.SelectChildren("", "");
					
					while (nodeIterator.MoveNext())
					{
						var = nodeIterator.Current.GetAttribute("Type", "");
						DataTypes.DataTypesEnum type;
						if (var.Length == 0)
							type = DataTypes.DataTypesEnum.StringData;
						else
							type = DataTypes.GetEnumFromInt(var);
						
						AddNewPopVarLoading(nodeIterator.Current.Name, type, nodeIterator.Current.Value);
					}
				}
			}
			
			m_NumAdditionalVars = 0;
			
			// IndividualVariables children supply only names and types. The values come from the
			// Individual elements read later.
			nodeIterator = Nav.Select("IndividualVariables");
			if (nodeIterator.Count == 1)
			{
				nodeIterator.MoveNext();
				XPathNavigator NavRoot = nodeIterator.Current.Clone();
				
				if (NavRoot.HasChildren)
				{
					nodeIterator = NavRoot.SelectChildren("", "");
					
					while (nodeIterator.MoveNext())
					{
						var = nodeIterator.Current.GetAttribute("Type", "");
						DataTypes.DataTypesEnum type;
						if (var.Length == 0)
							type = DataTypes.DataTypesEnum.StringData;
						else
							type = DataTypes.GetEnumFromInt(Convert.ToInt32(var));
						
						// At this point m_IndividualArray was just allocated and holds only nulls.
						// AddAdditionalVar therefore grows only the name and type lists, and the
						// individuals built below receive the complete lists.
						this.AddAdditionalVar(nodeIterator.Current.Name, type, string.Empty);
					}
				}
			}


			nodeIterator = Nav.Select("IndividualList/Individual");
			// The loop stops at whichever ends first, the node iterator or the allocated count.
			// Each individual starts at its own array index in the rank array.
			for (long i=0; nodeIterator.MoveNext() && i < m_NumIndividuals; i ++)
			{
				m_SpatialSorted[i] = i;

				m_IndividualArray[i] = new Individual(nodeIterator.Current.Clone(), m_AdditionalVarName, m_AdditionalVarType);
			}


			
			nodeIterator = Nav.Select("History");
			if (nodeIterator.MoveNext())
			{
				// A history that fails CheckValid is printed to the console and dropped, so the
				// population loads without history rather than failing.
				m_History = new PopulationHistory(nodeIterator, m_AdditionalVarType);
				
				string valid = m_History.CheckValid();
				if (valid.Length > 0)
				{
					Console.WriteLine(valid);
					m_History = null;
				}
			}
			else
				m_History = null;

			this.SetXYPointersToDefault ();

			// Individuals with a negative x or y are counted. When spatialSort is set and every
			// individual has one, ranks follow file order: three individuals at (-1, -1) get ranks
			// 0, 1 and 2. In every other case, including spatialSort being false, the sort runs.
			int numNullXY = 0;
			if (spatialSort)
			{
				for (long i=0; i < m_NumIndividuals; i ++)
				{
					if (this.GetX(i) < 0 || this.GetY(i) < 0) // Can't index if there's a NULL x or y
						numNullXY ++;
				}
			}

			if (spatialSort && numNullXY == m_NumIndividuals)
			{
				for (long i=0; i < m_NumIndividuals; i ++)
				{
					m_SpatialSorted[i] = i;
					m_IndividualArray[i].SetSpatialIndex(i);
				}
			}
			else
			{
				QuickSortIndexArray();
				
				for (long i = 0; i < m_NumIndividuals; i ++)
					m_IndividualArray[m_SpatialSorted[i]].SetSpatialIndex (i);
			}


			m_Initialized = true;
		}

		protected void Initialize (string fileLocation, bool isHistory, bool readHistoryVars, bool spatialSort)
		{
			// Forwards to LoadPopulationXML. Its result becomes m_Initialized.
			m_Initialized = this.LoadPopulationXML(fileLocation, isHistory, readHistoryVars, spatialSort);
		}

		protected void Initialize (string fileLocation, bool isHistory, bool spatialSort)
		{
			// Same as the four-argument overload, with readHistoryVars fixed to true.
			m_Initialized = this.LoadPopulationXML(fileLocation, isHistory, true, spatialSort);
		}

		protected void Initialize (string fileLocation, int numHeaderRows, string charDelimit, bool isHistory)
		{
			// Loads from a delimited text file. Its result becomes m_Initialized.
			m_Initialized = this.LoadPopulationText(fileLocation, numHeaderRows, charDelimit, isHistory);
		}

		/// <summary>
		/// Loads a Population element at the document root using absolute paths. Any exception
		/// while loading the file returns false. With readHistoryVars false, both variable sections
		/// are skipped. With isHistory true, the spatial ordering step is skipped and ranks stay in
		/// file order.
		/// </summary>
		protected bool LoadPopulationXML (string fileLocation, bool isHistory, bool readHistoryVars, bool spatialSort)
		{
			XmlDocument doc = new XmlDocument ();

			try
			{
				doc.Load(fileLocation);
			}
			catch
			{
				return false;
			}

			XPathNavigator Nav = doc.CreateNavigator ();

			// Searches the document's root children for the Population element. A file whose root
			// has another name is rejected.
			XPathNodeIterator nodeIterator = Nav.SelectChildren("Population", "");
			if (!nodeIterator.MoveNext ())
				return false;

			m_Name = nodeIterator.Current.GetAttribute ("Name", "");


			// Load the bounds
			string var;

			// Bounds missing from the file default to 1000 in each direction.
			nodeIterator = Nav.Select("Population/Bounds/X");
			if (nodeIterator.MoveNext())
				m_LandscapeBoundX = Convert.ToInt32 (nodeIterator.Current.Value);
			else
				m_LandscapeBoundX = 1000;

			nodeIterator = Nav.Select("Population/Bounds/Y");
			if (nodeIterator.MoveNext())
				m_LandscapeBoundY = Convert.ToInt32 (nodeIterator.Current.Value);
			else
				m_LandscapeBoundY = 1000;

			// Load the individuals
			nodeIterator = Nav.Select("Population/IndividualList/Individual");
			if (nodeIterator.Count == 0)
				return false;
			m_NumIndividuals =  nodeIterator.Count;

			m_IndividualArray = new Individual[m_NumIndividuals];
			m_SpatialSorted = new long[m_NumIndividuals];

			m_NumPopVars = 0;

			// if we're just pre-loading this for variable names, don't read in the
			// other data
			nodeIterator = Nav.Select("Population/PopulationVariables");
			if (nodeIterator.Count == 1 && readHistoryVars)
			{
			    nodeIterator.MoveNext();
			    XPathNavigator NavRoot = nodeIterator.Current.Clone();
				
			    if (NavRoot.HasChildren)
			    {
			        nodeIterator = NavRoot.SelectChildren("", "");
					
			        while (nodeIterator.MoveNext())
			        {
			            var = nodeIterator.Current.GetAttribute("Type", "");
			            DataTypes.DataTypesEnum type;
			            if (var.Length == 0)
			                type = DataTypes.DataTypesEnum.StringData;
			            else
			                type = DataTypes.GetEnumFromInt(var);
						
			            AddNewPopVarLoading(nodeIterator.Current.Name, type, nodeIterator.Current.Value);
			        }
			    }
			}

			m_NumAdditionalVars = 0;
            // Clearing the lists stops a reload from keeping earlier names. When both variable
            // sections are skipped, individuals are built with null lists.
            m_AdditionalVarName = null;
            m_AdditionalVarType = null;

			// if we're just pre-loading this for variable names, don't read in the
			// other data
			nodeIterator = Nav.Select("Population/IndividualVariables");
			if (nodeIterator.Count == 1 && readHistoryVars)
			{
				nodeIterator.MoveNext();
                XPathNavigator NavRoot = nodeIterator.Current.Clone();
				
				if (NavRoot.HasChildren)
				{
					nodeIterator = NavRoot.SelectChildren("", "");
					
					while (nodeIterator.MoveNext())
					{
						var = nodeIterator.Current.GetAttribute("Type", "");
						DataTypes.DataTypesEnum type;
						if (var.Length == 0)
							type = DataTypes.DataTypesEnum.StringData;
						else
							type = DataTypes.GetEnumFromInt(var);

                        // The individual array holds only nulls here, so AddAdditionalVar extends
                        // only the name and type lists.
                        AddAdditionalVar(nodeIterator.Current.Name, type, string.Empty);
					}
				}
			}

			nodeIterator = Nav.Select("Population/IndividualList/Individual");
			for (long i=0; nodeIterator.MoveNext() && i < m_NumIndividuals; i ++)
			{
				m_SpatialSorted[i] = i;

				m_IndividualArray[i] = new Individual(nodeIterator.Current.Clone(), m_AdditionalVarName, m_AdditionalVarType);
			}
			
			// Validated in the same way as the navigator loader: an invalid history is printed and
			// then discarded.
			nodeIterator = Nav.Select("Population/History");
			if (nodeIterator.MoveNext())
			{
				m_History = new PopulationHistory(nodeIterator, m_AdditionalVarType);
				
				string valid = m_History.CheckValid();
				if (valid.Length > 0)
				{
					Console.WriteLine(valid);
					m_History = null;
				}
			}
			else
				m_History = null;

			this.SetXYPointersToDefault ();

			int numNullXY;
			if (!isHistory)
			{
				// If all x and y are negative it's because they're listed as NA in 
				// the original population file. In this case we don't want to map
				// to an invalid location. So set the spatial index to the order
				numNullXY = 0;
				for (long i=0; i < m_NumIndividuals; i ++)
				{
					if (this.GetX(i) < 0 || this.GetY(i) < 0) // Can't index if there's a NULL x or y
						numNullXY ++;
				}

				// In this loader the all-negative shortcut also requires spatialSort to be true.
				// Otherwise the sort runs.
				if (numNullXY == m_NumIndividuals && spatialSort == true)
				{
					for (long i=0; i < m_NumIndividuals; i ++)
					{
						m_SpatialSorted[i] = i;
						m_IndividualArray[i].SetSpatialIndex(i);
					}
				}
				else
				{
					QuickSortIndexArray();
				
					for (long i = 0; i < m_NumIndividuals; i ++)
						m_IndividualArray[m_SpatialSorted[i]].SetSpatialIndex (i);
				}
			}

			return true;
		}

		protected bool LoadPopulationText(string fileLocation, int numHeaderRows, string dataDelimiter, bool isHistory)
		{
			m_Name = "New Population";

			if (!File.Exists(fileLocation))
				return false;
			
			StreamReader read;

			try
			{
				read = new StreamReader(fileLocation);
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
				return false;
			}

			string aLine = "";
			ArrayList contentsArray = new ArrayList();
			while(aLine != null)
			{
				aLine = read.ReadLine();

				if (aLine != null)
					contentsArray.Add(aLine);
			}
			read.Close();

			// Convert.ToChar(string) accepts exactly one character, so dataDelimiter must be a
			// one-character string.
			string[] row = contentsArray[numHeaderRows].ToString().Split(Convert.ToChar(dataDelimiter));

			// Columns x and y are required. The name column is looked for as "name", then "id",
			// then "index". If any of these lookups fails, the method returns false and the
			// population stays uninitialized.
			int xReplacePos = Arrays.FindInArray("x", row);
			if (xReplacePos < 0)
				return false;

			int yReplacePos = Arrays.FindInArray("y", row);
			if (yReplacePos < 0)
				return false;

			int nameReplacePos = Arrays.FindInArray("name", row);
			if (nameReplacePos < 0)
			{
				nameReplacePos = Arrays.FindInArray("id", row);
				if (nameReplacePos < 0)
				{
					nameReplacePos = Arrays.FindInArray("index", row);
					if (nameReplacePos < 0)
						return false;
				}
			}

			m_NumPopVars = 0;
			m_NumAdditionalVars = 0;

			// Every line after the header row is one individual. For example, 12 lines with
			// numHeaderRows = 1 give 12 - 1 - 1 = 10 individuals.
			m_NumIndividuals = contentsArray.Count - numHeaderRows - 1;
			m_SpatialSorted = new long[m_NumIndividuals];
			
			m_IndividualArray = new Individual[m_NumIndividuals];
			
			// Load the different types of variables
			int i, j;
			// Every column other than x, y and name becomes a string variable, in column order.
			// For example, header "name,x,y,age,sex" yields the variables age and sex. The
			// individual array is still empty of objects, so only the name and type lists grow.
			for (i = 0; i < row.Length; i ++)
				if (i != xReplacePos && i != yReplacePos && i != nameReplacePos)
					AddAdditionalVar(row[i], DataTypes.DataTypesEnum.StringData, "");

			for (i = 0; i < m_NumIndividuals; i ++)
				m_SpatialSorted[i] = i;
			
			for (j = 0; j < contentsArray.Count - numHeaderRows - 1; j ++)
			{
				row = contentsArray[j + numHeaderRows + 1].ToString().Split(Convert.ToChar(dataDelimiter));
				// Each split row is passed together with the three column positions and the
				// variable count, so the individual can take its coordinates and name from their
				// columns.
				m_IndividualArray[j] = new Individual(row, xReplacePos, yReplacePos, nameReplacePos, m_NumAdditionalVars);
			}

			// these will be set by calling UpdatePopulationData with a population that does contain the bounds from
			// the original simulation input data

			m_LandscapeBoundX = 2000;
			// Placeholder height, matching the placeholder width set just above.
			m_LandscapeBoundY = 2000;

			this.SetXYPointersToDefault ();


			// History loads leave ranks in file order. History lookups scan whole time steps and
			// do not use ranks.
			if (!isHistory)
			{
				this.QuickSortIndexArray();
				
				for (i = 0; i < m_NumIndividuals; i ++)
					m_IndividualArray[m_SpatialSorted[i]].SetSpatialIndex (i);
			}

			return true;
		}

		/// <summary>
		/// Replaces this population's contents with another's. Bounds are copied only when
		/// positive, so placeholder text bounds are overwritten while a source with zero bounds
		/// leaves them alone. The variable name and type arrays are rebuilt, but the individuals
		/// and population variable values are the same objects as in p.
		/// </summary>
		public void UpdatePopulationData(Population p)
		{
			if (p.GetBoundsX() > 0)
				m_LandscapeBoundX = p.GetBoundsX();
			if (p.GetBoundsY() > 0)
				m_LandscapeBoundY = p.GetBoundsY();

			m_NumAdditionalVars = p.NumAdditionalVars();
			m_AdditionalVarName = new string[m_NumAdditionalVars];
			m_AdditionalVarType = new DataTypes.DataTypesEnum[m_NumAdditionalVars];
			
			for (int i = 0; i < m_NumAdditionalVars; i ++)
			{
				m_AdditionalVarName[i] = p.GetAdditionalVarName(i);
				m_AdditionalVarType[i] = p.GetAdditionalVarType(i);
			}

			m_NumIndividuals = p.NumIndividuals();
            m_IndividualArray = new Individual[m_NumIndividuals];
            m_SpatialSorted = new long[m_NumIndividuals];
            
            for (long i=0; i < m_NumIndividuals; i ++)
            {
                m_IndividualArray[i] = p.GetIndividual(i);
                // Rebuilds the rank array by inverting each individual's stored rank. For example,
                // individual 0 with stored rank 2 gives m_SpatialSorted[2] = 0. This requires p's
                // stored ranks to be a permutation of 0 to n-1.
                m_SpatialSorted[p.GetIndividual(i).GetSpatialIndex()] = i;
            }

            m_NumPopVars = p.NumPopVars();
            m_PopVarName = new string[m_NumPopVars];
            m_PopVars = new object[m_NumPopVars];
            m_PopVarType = new DataTypes.DataTypesEnum[m_NumPopVars];

            for (int i = 0; i < m_NumPopVars; i ++)
            {
            	m_PopVarName[i] = p.GetPopVarName(i);
            	m_PopVars[i] = p.GetPopVarVal(i);
            	m_PopVarType[i] = p.GetPopVarType(i);
            }
		}

		/// <summary>
		/// Replaces all individuals with one per comma-separated name, each at (-1, -1) with null
		/// values for every current variable. No sort is done, and ranks are the identity.
		/// String.Split on an empty string yields one empty name, so "" makes a single individual.
		/// </summary>
		public void ModifyIndividualList(string individualNames)
		{
			string[] names = individualNames.Split(',');

			m_NumIndividuals = names.Length;
			m_IndividualArray = new Individual[m_NumIndividuals];
			m_SpatialSorted = new long[m_NumIndividuals];

			for (long i = 0; i < names.Length; i ++)
			{
				m_SpatialSorted[i] = i;
				object[] addlVars = new object[m_NumAdditionalVars];
				
				for (int j = 0; j < m_NumAdditionalVars; j ++)
					addlVars[j] = null;
				m_IndividualArray[i] = new Individual(names[i], -1, -1, i, addlVars);
			}
		}

		/// <summary>
		/// Loads one file as a history population and copies it into a time step. The first call
		/// creates a one-step history and fills step 0. Later calls append a step and fill the last
		/// one. If the later load fails, the step already appended remains and false is returned.
		/// </summary>
		public bool AddHistoryXMLSingleTimeStep (string fileLocation)
		{

			if (m_History == null)
			{
				m_History = new PopulationHistory(1, m_AdditionalVarName);

				Population pop = new Population();
				// Uses the isHistory overload with spatialSort off, so the temporary population is
				// not sorted.
				pop.Initialize(fileLocation, true, false);

				if (pop.Initialized())
					this.ConvertToHistory(pop, 0);
				else
					return false;
			}
			else
			{
				m_History.AddTimeSteps(1);

				Population pop = new Population();
				pop.Initialize(fileLocation, true, false);
				
				if (pop.Initialized())
					this.ConvertToHistory(pop, m_History.GetNumTimeSteps() - 1);
				else
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks that every file exists before touching m_History, advancing the progress bar
		/// during that pass only. It then replaces any existing history with one step per file. A
		/// file that fails to load clears the history and returns false. Otherwise success means
		/// CheckValid returns an empty string.
		/// </summary>
		public bool AddHistoryXML (string[] fileLocation, ProgressBar prgBar)
		{
		    if (prgBar != null)
				prgBar.Maximum = fileLocation.Length;

            for (int i = 0; i < fileLocation.Length; i ++)
            {
                if (prgBar != null)
                {
                    prgBar.Value = i;
                    prgBar.Refresh();
                }

                if (!File.Exists(fileLocation[i]))
					return false;
            }

            
			// Variable names are taken from this population, so each history file's variables are
			// matched to them by position.
			m_History = new PopulationHistory(fileLocation.Length, m_AdditionalVarName);


			// Now, open up the file and load in all of the information.
			for (int i = 0; i < fileLocation.Length; i ++)
			{
				Population pop = new Population();
				pop.Initialize(fileLocation[i], true, false);

				if (!pop.Initialized())
				{
					m_History = null;
					return false;
				}
				
				ConvertToHistory(pop, i);
			}


			// Resets the coordinate readers so history lookups read the new history.
			this.SetXYPointersToDefault();

			return m_History.CheckValid().Equals ("");
		}

		/// <summary>
		/// Text-file counterpart of AddHistoryXML, using the same exists-first check, one step per
		/// file and clearing of the history on failure. The header and delimiter rules of
		/// LoadPopulationText apply to every file.
		/// </summary>
		public bool AddHistoryText (string[] fileLocation, int numHeaderRows, string charDelimit, ProgressBar prgBar)
		{
			// check to make sure all files exist first
		    if (prgBar != null)
				prgBar.Maximum = fileLocation.Length;

            for (int i = 0; i < fileLocation.Length; i ++)
            {
                if (prgBar != null)
                {
                    prgBar.Value = i;
                    prgBar.Refresh();
                }
                
        		if (!File.Exists(fileLocation[i]))
					return false;
            }
            
			// Any previous history is replaced, not appended to.
			m_History = new PopulationHistory(fileLocation.Length, m_AdditionalVarName);

			for (int i = 0; i < fileLocation.Length; i ++)
			{
				Population pop = new Population();
				pop.Initialize(fileLocation[i], numHeaderRows, charDelimit, true);

				if (!pop.Initialized())
				{
					m_History = null;
					return false;
				}
				ConvertToHistory(pop, i);
			}

			this.SetXYPointersToDefault();

			return m_History.CheckValid().Equals ("");
		}


		/// <summary>
		/// Copies the name, coordinates and variables of each individual in pop into the given
		/// step, in pop's array order. Coordinates go through pop's own readers. The variable count
		/// comes from pop, so its variables must line up by position with the history's names.
		/// </summary>
		protected void ConvertToHistory(Population pop, long timeStep)
		{
			//resize the history array to hold this population's individuals

			m_History.SetNumIndividuals(timeStep, pop.NumIndividuals());


			// set the time step's x, y, and variables
			for (long j = 0; j < pop.NumIndividuals(); j ++)
			{
				m_History.SetName(timeStep, j, pop.GetIndividual(j).GetName());
				m_History.SetData(timeStep, j, pop.GetX(j), pop.GetY(j));

				for (int k = 0; k < pop.NumAdditionalVars(); k ++)
					m_History.SetVariable(timeStep, j, k, pop.GetIndividual(j).GetAddlVar(k));
			}
		}

		protected void ConvertCurrentToHistory()
		{
			// Appends a step, creating a one-step history when there is none, and then snapshots
			// the current individuals into the last step.
			this.AddTimeStepsToHistory(1);

			this.ConvertCurrentToHistory(m_History.GetNumTimeSteps() - 1);
			
		}

		/// <summary>
		/// Snapshots the current individuals into an existing step. m_History must already hold
		/// that step, for example one added by AddTimeStepsToHistory.
		/// </summary>
		public void ConvertCurrentToHistory(long timeStep)
		{
			//resize the history array to hold this population's individuals
			
			m_History.SetNumIndividuals(timeStep, m_NumIndividuals);
			
			
			// set the time step's x, y, and variables
			for (long j = 0; j < m_NumIndividuals; j ++)
			{
				m_History.SetName(timeStep, j, m_IndividualArray[j].GetName());
				m_History.SetData(timeStep, j, this.GetX(j), this.GetY(j));
				
				for (int k = 0; k < m_NumAdditionalVars; k ++)
					m_History.SetVariable(timeStep, j, k, m_IndividualArray[j].GetAddlVar(k));
			}
		}

		/// <summary>
		/// When there is no history, this creates one with numTimeSteps steps and resets the
		/// readers so history lookups go to it. When a history exists, it only appends steps.
		/// </summary>
		public void AddTimeStepsToHistory(long numTimeSteps)
		{
			if (m_History == null)
			{
				m_History = new PopulationHistory(numTimeSteps, m_AdditionalVarName);
				SetXYPointersToDefault ();
				return;
			}

			m_History.AddTimeSteps(numTimeSteps);
		}

		public bool Initialized()
		{
			return m_Initialized;
		}
		public string Name()
		{
			return m_Name;
		}
		public void SetName(string name)
		{
			m_Name = name;
		}
		public long NumIndividuals()
		{
			return m_NumIndividuals;
		}
		
		public int NumPopVars()
		{
			return m_NumPopVars;
		}
		public string GetPopVarName(int index)
		{
			return m_PopVarName[index];
		}
		public DataTypes.DataTypesEnum GetPopVarType(int index)
		{
			return m_PopVarType[index];
		}
		public object GetPopVarVal(int index)
		{
			return m_PopVars[index];
		}
		/// <summary>
		/// Stores the value as given, with no conversion to the variable's declared type.
		/// </summary>
		public void SetPopVarVal(long varIndex, object varVal)
		{
			m_PopVars[varIndex] = varVal;
		}

		public int NumAdditionalVars()
		{
			return m_NumAdditionalVars;
		}
		public string GetAdditionalVarName(int index)
		{
			return m_AdditionalVarName[index];
		}
		public DataTypes.DataTypesEnum GetAdditionalVarType(int index)
		{
			return m_AdditionalVarType[index];
		}

		public int GetBoundsX()
		{
			return m_LandscapeBoundX;
		}
		public void SetBoundsX(int x)
		{
			m_LandscapeBoundX = x;
		}
		public int GetBoundsY()
		{
			return m_LandscapeBoundY;
		}
		public void SetBoundsY(int y)
		{
			m_LandscapeBoundY = y;
		}

		/// <summary>
		/// Maps a rank to an array index, for callers that walk individuals in spatial order.
		/// </summary>
		public long GetSpatialSorted(long index)
		{
			return m_SpatialSorted[index];
		}

		/// <summary>
		/// The default readers take positions from the individuals. The history readers take
		/// positions from m_History when present. Every build path calls this after building
		/// individuals.
		/// </summary>
		protected void SetXYPointersToDefault()
		{
			m_XFunctionPointer = new GetXPointer(this.GetXStandard);
			m_YFunctionPointer = new GetYPointer(this.GetYStandard);

			m_XFunctionPointerHistory = new GetXPointerHistory (this.GetXStandardHistory);
			m_YFunctionPointerHistory = new GetYPointerHistory (this.GetYStandardHistory);
		}

		/// <summary>
		/// Installs caller-supplied readers and re-sorts, because the rank order depends on the
		/// coordinates those readers return.
		/// </summary>
		protected void SetXYPointersToOtherDelegates (GetXPointer x, GetYPointer y,  GetXPointerHistory xHist, GetYPointerHistory yHist)
		{
			m_XFunctionPointer = x;
			m_YFunctionPointer = y;

			m_XFunctionPointerHistory = xHist;
			m_YFunctionPointerHistory = yHist;

			this.QuickSortIndexArray ();
		}

		/// <summary>
		/// Takes an array index, not a rank. All sorting and searching go through these readers.
		/// </summary>
		public int GetX(long index)
		{
			return m_XFunctionPointer.Invoke (index);
		}


		public int GetY(long index)
		{
			return m_YFunctionPointer.Invoke (index);
		}

		/// <summary>
		/// timeStep is an index into the history's steps. Without a history, the current position
		/// is returned.
		/// </summary>
		public int GetX(long timeStep, long index)
		{
			return m_XFunctionPointerHistory.Invoke (timeStep, index);
		}
		
		
		public int GetY(long timeStep, long index)
		{
			return m_YFunctionPointerHistory.Invoke (timeStep, index);
		}


		protected int GetXStandard(long index)
		{
			return m_IndividualArray[index].GetX();
		}
		protected int GetYStandard(long index)
		{
			return m_IndividualArray[index].GetY();
		}

		// if history is null, get the standard
		protected int GetXStandardHistory(long timeStep, long index)
		{
			// Without history the time step is ignored.
			if (m_History == null)
				return m_IndividualArray[index].GetX();

			return m_History.GetX(timeStep, index);
		}

		// if history is null, get the standard
		protected int GetYStandardHistory(long timeStep, long index)
		{
			if (m_History == null)
				return m_IndividualArray[index].GetY();

			return m_History.GetY(timeStep, index);
		}

		/// <summary>
		/// Name lookups return -1 when nothing matches, which the range check in the final overload
		/// turns into false.
		/// </summary>
		public bool SetIndividualVarTypeAppropriate (string individualName, string varName, object newVarValue)
		{
			return SetIndividualVarTypeAppropriate (GetIndividualIndex (individualName), GetAddlVarIndexFromName (varName), newVarValue);
		}

		public bool SetIndividualVarTypeAppropriate (string individualName, int varIndex, object newVarValue)
		{
			return SetIndividualVarTypeAppropriate (GetIndividualIndex (individualName), varIndex, newVarValue);
		}

		public bool SetIndividualVarTypeAppropriate (long index, string varName, object newVarValue)
		{
			return SetIndividualVarTypeAppropriate (index, GetAddlVarIndexFromName (varName), newVarValue);
		}

		/// <summary>
		/// Converts the value to the variable's declared type before storing it. For example, for
		/// DoubleData "3.5" stores 3.5, while "abc" makes Convert throw, which is caught and
		/// returns false. Out-of-range indexes also return false.
		/// </summary>
		public bool SetIndividualVarTypeAppropriate (long index, int varIndex, object newVarValue)
		{
		    if (index < 0 || index >= m_NumIndividuals || varIndex < 0 || varIndex >= m_NumAdditionalVars)
		        return false;

			DataTypes.DataTypesEnum varType = GetAdditionalVarType(varIndex);

			try {
	            
			switch (varType)
	            {
	                case DataTypes.DataTypesEnum.BooleanData:
	                    m_IndividualArray[index].SetAddlVar(varIndex, Convert.ToBoolean(newVarValue));
	                    break;
	                case DataTypes.DataTypesEnum.DoubleData:
	                    m_IndividualArray[index].SetAddlVar(varIndex, Convert.ToDouble(newVarValue));
	                    break;
	                case DataTypes.DataTypesEnum.LongData:
	                    m_IndividualArray[index].SetAddlVar(varIndex, Convert.ToInt64(newVarValue));
	                    break;
	                case DataTypes.DataTypesEnum.StringData:
	                    m_IndividualArray[index].SetAddlVar(varIndex, newVarValue.ToString());
	                    break;
	                // Types outside these four cases are not stored and return false.
	                default:        // failed type assignment
	                    return false;
	            }
			} catch {
				return false;
			}

	        return true;
		}
		
		/// <summary>
		/// Returns -1 without history. Otherwise it counts the current population as one step after
		/// the stored ones: 4 history steps give 5, with steps 0–3 in the history and step 4 the
		/// current state.
		/// </summary>
		public long NumTimeStepsSimulated()
		{
			if (m_History == null)
				return -1;
			
			return m_History.GetNumTimeSteps() + 1;
		}
		
		/// <summary>
		/// Only UniformRandom is handled. Random.Next(0, w) yields 0 to w-1, so positions fall
		/// inside the landscape. A new time-seeded Random is made on each call. Any other method
		/// returns false without moving anyone.
		/// </summary>
		public bool SeedSpatialLocations(SpatialSeedMethods.SpatialSeedMethodsEnum spatialSeedMethod, int landscapeWidth, int landscapeHeight)
		{
			System.Random randomNumber = new Random();
			
			switch (spatialSeedMethod)
			{
			case SpatialSeedMethods.SpatialSeedMethodsEnum.UniformRandom: 
			{
				for (int i = 0; i < m_NumIndividuals; i ++) 
				{
					m_IndividualArray[i].SetX(randomNumber.Next(0, landscapeWidth));
					m_IndividualArray[i].SetY(randomNumber.Next(0, landscapeHeight));

					// Ranks begin as the identity so the following sort permutes a complete index
					// set.
					m_IndividualArray[i].SetSpatialIndex(i);

					m_SpatialSorted[i] = i;
				}
				break;
			}
			default:
			{
				return false;
			}
            }


			this.QuickSortIndexArray();

			return true;
		}

		public PopulationHistory GetHistory ()
		{
			return m_History;
		}
		
		/// <summary>
		/// Takes an array index, not a rank.
		/// </summary>
		public Individual GetIndividual(long index)
		{
			return m_IndividualArray[index];
		}
		
		public Individual GetIndividual(object name)
		{
			return this.GetIndividual(name.ToString());
		}
		/// <summary>
		/// Linear scan for the first individual whose name matches exactly, using ordinal,
		/// case-sensitive comparison. An empty name returns null without scanning.
		/// </summary>
		public Individual GetIndividual(string name)
		{
			if (name.Equals (string.Empty))
				return null;

			long index = 0;
			while (index < m_NumIndividuals && !m_IndividualArray[index].GetName().Equals(name))
				index ++;
			
			if (index < m_NumIndividuals)
				return m_IndividualArray[index];
			else
				return null;
		}

		public long GetIndividualIndex(object name)
		{
			return this.GetIndividualIndex(name.ToString());
		}
		/// <summary>
		/// Same scan as GetIndividual(string), returning the array index, or -1 for an empty or
		/// unmatched name.
		/// </summary>
		public long GetIndividualIndex(string name)
		{
			if (name.Equals(string.Empty))
				return -1;
			
			long index = 0;
			while (index < m_NumIndividuals && !m_IndividualArray[index].GetName().Equals(name))
				index ++;
			
			if (index < m_NumIndividuals)
				return index;
			else
				return -1;
		}


		public Individual GetIndividual(float x, float y, float bufferRadius)
		{
			long index = this.GetIndividualIndex(x, y, bufferRadius);
			
			if (index < 0)
				return null;
			
			return m_IndividualArray[index];
		}
		
		/// <summary>
		/// Converts fractions of the landscape to cells and picks the nearest individual within the
		/// radius. For example, with bounds 1000 × 500, fx = 0.5, fy = 0.2 and a radius of 0.01: x
		/// = 500, y = 100, and the radius becomes 0.01 × 750 = 7.5, which Convert.ToInt32 rounds to
		/// 8.
		/// </summary>
		public long GetIndividualIndex(float fx, float fy, float fbufferRadius)
		{
			// Assumes that fx and fy are between 0 and 1.
			
			int x = Convert.ToInt32(fx * m_LandscapeBoundX);
			int y = Convert.ToInt32(fy * m_LandscapeBoundY);
            int bufferRadius = Convert.ToInt32(fbufferRadius * (Convert.ToSingle(m_LandscapeBoundX + m_LandscapeBoundY) / 2));
            
            // The candidates are array indexes, each within the radius.
            long[] indices = FindIndividualsByIndexAtLocation(x, y, bufferRadius);

            if (indices == null)
                return -1;

			if (indices.Length == 1)
				return indices[0];
			
			// Starting one above the radius lets any candidate replace it. A distance of 0 returns
			// at once. Among equal distances the earlier candidate is kept.
			int shortestDistance = bufferRadius + 1;
			long nearestIndex = indices[0];
			
			for (int i = 0; i < indices.Length; i ++)
			{
				int distance = this.GetDistance(x, y, this.GetX(indices[i]), this.GetY(indices[i]));
				
				if (distance == 0)
					return indices[i];
				else if (distance < shortestDistance)
				{
					shortestDistance = distance;
					nearestIndex = indices[i];
				}
			}

			return nearestIndex;
		}

		public long GetIndividualIndexHistory (long timeStep, object name)
		{
			return GetIndividualIndexHistory (timeStep, name.ToString ());
		}

		/// <summary>
		/// Without history the current individuals are searched by name. Otherwise the step's own
		/// name lookup is used.
		/// </summary>
		public long GetIndividualIndexHistory (long timeStep, string name)
		{
			if (m_History == null)
				return GetIndividualIndex (name);
				
			return m_History.GetIndexFromName (timeStep, name);
		}

		public object GetIndividualAddlVarHistory (long timeStep, object name, int varIndex)
		{
			return GetIndividualAddlVarHistory (timeStep, name.ToString (), varIndex);
		}
		
		public object GetIndividualAddlVarHistory (long timeStep, string name, int varIndex)
		{
			return GetIndividualAddlVarHistory (timeStep, GetIndividualIndexHistory(timeStep, name), varIndex);
		}
		/// <summary>
		/// Without history the current value is returned whatever the time step.
		/// </summary>
		public object GetIndividualAddlVarHistory (long timeStep, long index, int varIndex)
		{
			if (m_History == null)
				return m_IndividualArray[index].GetAddlVar(varIndex);
			else
				return m_History.GetVar(timeStep, index, varIndex);
		}

        /// <summary>
        /// Appends at position m_NumPopVars after growing the three arrays by one. An existing name
        /// is not checked for, so a duplicate becomes a second entry.
        /// </summary>
        public void AddPopVar(string name, DataTypes.DataTypesEnum type, object val)
        {
            if (m_NumPopVars == 0)
            {
                m_PopVarType = new DataTypes.DataTypesEnum[1];
                m_PopVarName = new string[1];
                m_PopVars = new object[1];
            }
            else
            {
                m_PopVarType = Arrays.ResizeArray(m_PopVarType, m_NumPopVars + 1);
                m_PopVarName = Arrays.ResizeArray(m_PopVarName, m_NumPopVars + 1);
                m_PopVars = Arrays.ResizeArrayObject(m_PopVars, m_NumPopVars + 1);
			}
			
			m_PopVarName[m_NumPopVars] = name;
			m_PopVarType[m_NumPopVars] = type;
            m_PopVars[m_NumPopVars] = val;
			
            m_NumPopVars ++;
        }

		/// <summary>
		/// Removes the entry at varIndex from all three arrays and shifts the count. Indexes at or
		/// past the count return false.
		/// </summary>
		public bool DeletePopVar (int varIndex)
		{
			if (varIndex < m_NumPopVars)
			{
				m_PopVarType = Arrays.DeleteElement(m_PopVarType, varIndex);
				m_PopVarName = Arrays.DeleteElement(m_PopVarName, varIndex);
				m_PopVars = Arrays.DeleteElementObject(m_PopVars, varIndex);
				m_NumPopVars --;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Appends the name and type, then gives every existing individual a value converted to
		/// that type. String and other types store defaultValue unchanged. Individuals are updated
		/// only when slot 0 holds one, so calls made while a loader's array is still empty change
		/// only the lists. m_IndividualArray must be allocated and non-empty for the check.
		/// </summary>
		public void AddAdditionalVar (string name, DataTypes.DataTypesEnum type, object defaultValue)
		{
			// add a non-null variable to this
			if (m_NumAdditionalVars == 0)
			{
				m_AdditionalVarType = new DataTypes.DataTypesEnum[1];
				m_AdditionalVarName = new string[1];
			}
			else
			{
				m_AdditionalVarType = Arrays.ResizeArray(m_AdditionalVarType, m_NumAdditionalVars + 1);
				m_AdditionalVarName = Arrays.ResizeArray(m_AdditionalVarName, m_NumAdditionalVars + 1);
			}
			
			m_AdditionalVarName[m_NumAdditionalVars] = name;
			m_AdditionalVarType[m_NumAdditionalVars] = type;
			m_NumAdditionalVars ++;
            
            // update the individuals
            if (m_IndividualArray[0] != null)
            {
            	switch (type)
            	{
            		case DataTypes.DataTypesEnum.BooleanData:
            		{
			            for (long i = 0; i < m_NumIndividuals; i ++)
			            {
			            	m_IndividualArray[i].AddAddlVar(Convert.ToBoolean(defaultValue));
			            }
            			break;
            		}
            		case DataTypes.DataTypesEnum.LongData:
            		{
			            for (long i = 0; i < m_NumIndividuals; i ++)
			            {
			            	m_IndividualArray[i].AddAddlVar(Convert.ToInt64(defaultValue));
			            }
            			break;
            		}
            		case DataTypes.DataTypesEnum.DoubleData:
            		{
			            for (long i = 0; i < m_NumIndividuals; i ++)
			            {
			            	m_IndividualArray[i].AddAddlVar(Convert.ToDouble(defaultValue));
			            }
            			break;
            		}
            		default:
            		{
			            for (long i = 0; i < m_NumIndividuals; i ++)
			            {
			            	m_IndividualArray[i].AddAddlVar(defaultValue);
			            }
            			break;
            		}
            	}
			}
		}

		/// <summary>
		/// Like the single-default overload, but each individual draws one of defaultValues by the
		/// given probabilities. probsOfAssignment needs at least two entries, and defaultValues
		/// needs at least as many as probsOfAssignment.
		/// </summary>
		public void AddAdditionalVar (string name, DataTypes.DataTypesEnum type, object[] defaultValues, double[] probsOfAssignment)
		{
			// add a non-null variable to this
			if (m_NumAdditionalVars == 0)
			{
				m_AdditionalVarType = new DataTypes.DataTypesEnum[1];
				m_AdditionalVarName = new string[1];
			}
			else
			{
				m_AdditionalVarType = Arrays.ResizeArray(m_AdditionalVarType, m_NumAdditionalVars + 1);
				m_AdditionalVarName = Arrays.ResizeArray(m_AdditionalVarName, m_NumAdditionalVars + 1);
			}
			
			m_AdditionalVarName[m_NumAdditionalVars] = name;
			m_AdditionalVarType[m_NumAdditionalVars] = type;
			m_NumAdditionalVars ++;
            
			// update the individuals
            if (m_IndividualArray[0] != null)
            {
	            System.Random rand = new System.Random();
	            
	            // Cumulative thresholds are built from all but the last probability. The last
	            // value takes whatever is left. For example, probabilities {0.2, 0.5, 0.3} give
	            // thresholds {0.2, 0.7}.
	            double[] accPofA = new double[probsOfAssignment.Length - 1];
            	accPofA[0] = probsOfAssignment[0];
	            for (long i = 1; i < accPofA.Length; i ++)
	            {
		            accPofA[i] = accPofA[i-1] + probsOfAssignment[i];
	            }
	            
	            int r;
	            double v;
	            for (long i = 0; i < m_NumIndividuals; i ++)
	            {
		            // v takes one of 0.00 to 0.99 in steps of 0.01. r is the first threshold above
		            // v. With thresholds {0.2, 0.7}: v = 0.10 picks value 0, v = 0.45 picks value
		            // 1, and v = 0.85 picks value 2.
		            v = Convert.ToDouble(rand.Next(0, 100)) / 100;
		            
		            r = 0;
		            while (r < accPofA.Length && v >= accPofA[r])
		            	r ++;
		                
            		switch (type)
	            	{
	            		case DataTypes.DataTypesEnum.BooleanData:
	            		{
				            m_IndividualArray[i].AddAddlVar(Convert.ToBoolean(defaultValues[r]));
				            break;
				        }
				        case DataTypes.DataTypesEnum.LongData:
				        {
				        	m_IndividualArray[i].AddAddlVar(Convert.ToInt64(defaultValues[r]));
				            break;
				        }
				        case DataTypes.DataTypesEnum.DoubleData:
				        {
				        	m_IndividualArray[i].AddAddlVar(Convert.ToDouble(defaultValues[r]));
				            break;
				        }
				        default:
				        {
				        	m_IndividualArray[i].AddAddlVar(defaultValues[r]);
				            break;
				        }
			        }
				}
			}
		}
		
		
		
		/// <summary>
		/// Removes the name, the type and each individual's value at the same position, so later
		/// variable indexes shift down by one.
		/// </summary>
		public bool DeleteAdditionalVar (int varIndex)
		{
			if (varIndex < m_NumAdditionalVars)
			{
				m_AdditionalVarType = Arrays.DeleteElement(m_AdditionalVarType, varIndex);
				m_AdditionalVarName = Arrays.DeleteElement(m_AdditionalVarName, varIndex);

				for (long i = 0; i < m_NumIndividuals; i ++)
					m_IndividualArray[i].DeleteAddlVar(varIndex);

				m_NumAdditionalVars --;


				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Case-insensitive match on the first equal name. Returns -1 when none matches.
		/// </summary>
		public int GetAddlVarIndexFromName(string name)
		{
			int index = 0;
			int foundat = -1;
			while (index < m_NumAdditionalVars && foundat < 0)
			{
				if (String.Compare (m_AdditionalVarName[index], name, true) == 0)
					foundat = index;
				else
					index ++;
			}

			return foundat;
		}

		public virtual void ToXML (XmlElement popNode, XmlDocument doc)
		{
			ToXML(popNode, doc, false, false);
		}
		/// <summary>
		/// Writes the same layout the XML loaders read: Name, Bounds/X and Y, PopulationVariables,
		/// IndividualVariables, IndividualList and an optional History. Variable names become
		/// element names, so XmlDocument.CreateElement throws for names that are not valid XML
		/// names.
		/// </summary>
		public virtual void ToXML (XmlElement popNode, XmlDocument doc, bool omitHistoryData, bool outputSpatialIndex)
		{
			XmlAttribute popAtt = doc.CreateAttribute("Name");
			popAtt.Value = m_Name;
			popNode.Attributes.Append(popAtt);
			
			popAtt = doc.CreateAttribute("Creator");
			popAtt.Value = "Spatial";
			popNode.Attributes.Append(popAtt);
			
			XmlElement Bound = doc.CreateElement("Bounds");
			popNode.AppendChild(Bound);
			
			XmlElement sBound = doc.CreateElement("X");
			Bound.AppendChild(sBound);
			sBound.InnerText = m_LandscapeBoundX.ToString();
			
			sBound = doc.CreateElement("Y");
			Bound.AppendChild(sBound);
			sBound.InnerText = m_LandscapeBoundY.ToString();
			
			XmlElement popVarList = doc.CreateElement("PopulationVariables");
			popNode.AppendChild(popVarList);
			
			XmlAttribute popVarListAtt = doc.CreateAttribute("NumVars");
			popVarListAtt.Value = m_NumPopVars.ToString();
			popVarList.Attributes.Append(popVarListAtt);
			
			int i;
			for (i = 0; i < m_NumPopVars; i ++)
			{
				XmlElement popVar = doc.CreateElement(m_PopVarName[i]);
				popVar.InnerText = this.GetPopVarVal(i).ToString();

				XmlAttribute popVarAtt = doc.CreateAttribute("Type");
				// Types are written as the enum's integer value.
				popVarAtt.Value = System.Convert.ToInt32(m_PopVarType[i]).ToString();
				popVar.Attributes.Append(popVarAtt);
				
				popVarList.AppendChild(popVar);
			}
			
			XmlElement indVarList = doc.CreateElement("IndividualVariables");
			popNode.AppendChild(indVarList);
			
			XmlAttribute indVarListAtt = doc.CreateAttribute("NumVars");
			indVarListAtt.Value = m_NumAdditionalVars.ToString();
			indVarList.Attributes.Append(indVarListAtt);
			
			for (i = 0; i < m_NumAdditionalVars; i ++)
			{
				// Only the name and type are written here. Each individual writes its own values.
				XmlElement indVar = doc.CreateElement(m_AdditionalVarName[i]);
				
				XmlAttribute indVarAtt = doc.CreateAttribute("Type");
				indVarAtt.Value = System.Convert.ToInt32(m_AdditionalVarType[i]).ToString();
				indVar.Attributes.Append(indVarAtt);
				
				indVarList.AppendChild(indVar);
			}
			
			XmlElement indList = doc.CreateElement("IndividualList");
			popNode.AppendChild(indList);
			
			XmlAttribute indListAtt = doc.CreateAttribute("NumIndividuals");
			indListAtt.Value = m_NumIndividuals.ToString();
			indList.Attributes.Append(indListAtt);
			
			for (long j = 0; j < m_NumIndividuals; j ++)
			{
				XmlElement ind = doc.CreateElement("Individual");
				indList.AppendChild(ind);
				// Individuals are written in array order. outputSpatialIndex is passed on to each
				// individual.
				m_IndividualArray[j].ToXML(ind, doc, outputSpatialIndex, m_AdditionalVarName);
			}

			if (m_History != null && !omitHistoryData)
			{
				XmlElement hist = doc.CreateElement("History");
				popNode.AppendChild(hist);

				m_History.ToXML(doc, hist);

				// The history is written first and then validated. An invalid history is dropped
				// from the population after it has been written.
				if (!m_History.CheckValid().Equals(""))
					m_History = null;
			}
		}

		public string ToXML(string fileLocation)
		{
			return this.ToXML(fileLocation, false, false);
		}
		/// <summary>
		/// Returns a message rather than a flag: either the exception text from saving or a success
		/// sentence naming the file.
		/// </summary>
		public string ToXML(string fileLocation, bool omitHistoryData, bool outputSpatialIndex)
		{
			XmlDocument doc = new XmlDocument ();

			XmlElement popNode = doc.CreateElement("Population");
			doc.AppendChild(popNode);
			
			this.ToXML(popNode, doc, omitHistoryData, outputSpatialIndex);
			
			try
			{
				doc.Save(fileLocation);
			}
			catch (Exception e)
			{
				return e.Message;
			}
			
			return "The file " + fileLocation + " has been successfully created.";
		}
		
		
		/// <summary>
		/// Converts the text read from XML to the declared type. Text that does not parse makes
		/// Convert throw, and the exception is not caught by the loaders.
		/// </summary>
		protected void AddNewPopVarLoading(string varName, DataTypes.DataTypesEnum varType, string val)
		{
			switch (varType)
			{
				case DataTypes.DataTypesEnum.BooleanData:
				{
					this.AddPopVar(varName, varType, Convert.ToBoolean(val));
					break;
				}
				case DataTypes.DataTypesEnum.LongData:
				{
					this.AddPopVar(varName, varType, Convert.ToInt64(val));
					break;
				}
				case DataTypes.DataTypesEnum.DoubleData:
				{
					this.AddPopVar(varName, varType, Convert.ToDouble(val));
					break;
				}
				default:
				{
					this.AddPopVar(varName, varType, val);
					break;
				}
			}
		}
		
		/// <summary>
		/// Orders points by x first, then y. For example, (2, 5) &lt; (2, 7) is true and (3, 0)
		/// &lt; (2, 9) is false. (2, 5) against (2, 5) is true only when includeEquals is set.
		/// </summary>
		protected bool PointLessThan(Point p1, Point p2, bool includeEquals)
		{
			if (p1.X < p2.X)
				return true;
			
			if (p1.X > p2.X)
				return false;
			
			if (p1.Y < p2.Y)
				return true;
			
			if (includeEquals && p1.Y == p2.Y)
				return true;
			
			return false;
		}
		
		/// <summary>
		/// Same ordering for long values. The search methods use it with offset corners such as (x
		/// - radius, y - radius).
		/// </summary>
		protected bool PointLessThan(long x1, long y1, long x2, long y2, bool includeEquals)
		{
			if (x1 < x2)
				return true;
			
			if (x1 > x2)
				return false;
			
			if (y1 < y2)
				return true;
			
			if (includeEquals && y1 == y2)
				return true;
			
			return false;
		}
		
		
		
		// ---- Quick sort the indices of individuals so you can do spatial searching:

		protected void SwapNodeIndices (long index1, long index2)
		{
			// Swaps two ranks and writes both individuals' new ranks, keeping the inverse mapping
			// intact.
			long temp = m_SpatialSorted[index1];

			m_SpatialSorted[index1] = m_SpatialSorted[index2];
			m_SpatialSorted[index2] = temp;

			m_IndividualArray[m_SpatialSorted[index1]].SetSpatialIndex(index1);
			m_IndividualArray[m_SpatialSorted[index2]].SetSpatialIndex(index2);
		}

		protected void QuickSortIndexArrayOLD (long startIndex, long endIndex)
		{
			if (startIndex == endIndex)
				return;
			
			long pivotIndex = (startIndex + endIndex) / 2;
						
			if (PointLessThan(GetX(m_SpatialSorted[pivotIndex]), GetY(m_SpatialSorted[pivotIndex]), GetX(m_SpatialSorted[startIndex]), GetY(m_SpatialSorted[startIndex]), false))
				SwapNodeIndices(pivotIndex, startIndex);
			
			if (PointLessThan(GetX(m_SpatialSorted[endIndex]), GetY(m_SpatialSorted[endIndex]), GetX(m_SpatialSorted[startIndex]), GetY(m_SpatialSorted[startIndex]), false))
				SwapNodeIndices(endIndex, startIndex);
			
			if (PointLessThan(GetX(m_SpatialSorted[endIndex]), GetY(m_SpatialSorted[endIndex]), GetX(m_SpatialSorted[pivotIndex]), GetY(m_SpatialSorted[pivotIndex]), false))
				SwapNodeIndices(endIndex, pivotIndex);
			
			
			if (endIndex - startIndex < 3)
				return;
			else
				SwapNodeIndices(pivotIndex, endIndex - 1);
			
			long vL = endIndex - 1;
			long bI = startIndex + 1;
			long tI = endIndex - 2;
			
			bool done = false;
			while (!done)
			{
				while (PointLessThan(GetX(m_SpatialSorted[bI]), GetY(m_SpatialSorted[bI]), GetX(m_SpatialSorted[vL]), GetY(m_SpatialSorted[vL]), false))
					bI ++;
				
				while (PointLessThan(GetX(m_SpatialSorted[vL]), GetY(m_SpatialSorted[vL]), GetX(m_SpatialSorted[tI]), GetY(m_SpatialSorted[tI]), false))
					tI --;
				
				if (bI < tI)
					SwapNodeIndices(bI, tI);
				else
					done = true;
			}
			
			SwapNodeIndices(bI, endIndex - 1);
			
			QuickSort(startIndex, bI - 1);
			QuickSort(bI + 1, endIndex);
		}

		public void MoveInSortedSpatialArray (long index)
		{
			// Takes an array index. After this individual's coordinates change, its rank moves one
			// neighbour at a time, with one recursive call per step, until the neighbours on both
			// sides are in order. For example, with ranks at x = 1, 3, 5, 7 and the last one moved
			// to x = 2, it swaps past 5 and 3, then stops beside 1 at rank 1.
			long mySorted = m_IndividualArray[index].GetSpatialIndex ();

			if (mySorted > 0)
			{
				if (PointLessThan(GetX (index), GetY (index), GetX(m_SpatialSorted[mySorted - 1]), GetY(m_SpatialSorted[mySorted - 1]), false))
				{
					this.SwapNodeIndices(mySorted, mySorted - 1);
					MoveInSortedSpatialArray(index);
					return;
				}
			}
			
			if (mySorted < m_NumIndividuals - 1)
			{
				if (PointLessThan(GetX(m_SpatialSorted[mySorted + 1]), GetY(m_SpatialSorted[mySorted + 1]), GetX (index), GetY (index), false))
				{
					this.SwapNodeIndices(mySorted, mySorted + 1);
					MoveInSortedSpatialArray(index);
					return;
				}
			}
		}

		protected void QuickSortIndexArrayOLDStable (long startIndex, long endIndex)
		{
			if (startIndex == endIndex)
				return;

			long pivotIndex = (startIndex + endIndex) / 2;
			
			if (PointLessThan(GetX(m_SpatialSorted[pivotIndex]), GetY(m_SpatialSorted[pivotIndex]), GetX(m_SpatialSorted[startIndex]), GetY(m_SpatialSorted[startIndex]), false))
				SwapNodeIndices(pivotIndex, startIndex);
			
			if (PointLessThan(GetX(m_SpatialSorted[endIndex]), GetY(m_SpatialSorted[endIndex]), GetX(m_SpatialSorted[startIndex]), GetY(m_SpatialSorted[startIndex]), false))
				SwapNodeIndices(endIndex, startIndex);
			
			if (PointLessThan(GetX(m_SpatialSorted[endIndex]), GetY(m_SpatialSorted[endIndex]), GetX(m_SpatialSorted[pivotIndex]), GetY(m_SpatialSorted[pivotIndex]), false))
				SwapNodeIndices(endIndex, pivotIndex);
			
			
			if (endIndex - startIndex < 3)
				return;
			else
				SwapNodeIndices(pivotIndex, endIndex - 1);
			
			long bI = startIndex + 1;
			long tI = endIndex - 2;
			
			bool done = false;
			
			long vL;
			
			while (!done)
			{
				vL = endIndex - 1;

                while (PointLessThan(GetX(m_SpatialSorted[bI]), GetY(m_SpatialSorted[bI]), GetX(m_SpatialSorted[vL]), GetY(m_SpatialSorted[vL]), false))
					bI ++;

                vL = endIndex - 1;
                
				while (PointLessThan(GetX(m_SpatialSorted[vL]), GetY(m_SpatialSorted[vL]), GetX(m_SpatialSorted[tI]), GetY(m_SpatialSorted[tI]), false))
					tI --;

                if (bI < tI)
					SwapNodeIndices(bI, tI);
				else
					done = true;
			}

			SwapNodeIndices(bI, endIndex - 1);
			
			QuickSortIndexArrayOLDStable(startIndex, bI - 1);
			QuickSortIndexArrayOLDStable(bI + 1, endIndex);
		}

		protected long Pivot(long beg, long end)
		{
			// Partitions the ranks from beg to end around the first element's point. The left scan
			// skips points less than or equal to the pivot, and the right scan skips points
			// greater than it. Out-of-place pairs are swapped, and the pivot is then placed at r,
			// which is returned.
			Point pivot = new Point (GetX (m_SpatialSorted[beg]), GetY (m_SpatialSorted[beg]));
			
			long l = beg + 1;
			long r = end + 1;
			
			while (PointLessThan(new Point (GetX (m_SpatialSorted[l]), GetY (m_SpatialSorted[l])), pivot, true) && l < end)
				l = l + 1;
			
			do
			{
				r = r - 1;
			}
			while (PointLessThan(pivot, new Point (GetX (m_SpatialSorted[r]), GetY (m_SpatialSorted[r])), false));

			long tmp;
			while (l < r)
			{
				tmp = m_SpatialSorted[l];
				m_SpatialSorted[l] = m_SpatialSorted[r];
				m_SpatialSorted[r] = tmp;
				
				// Each swap rewrites both stored ranks, as SwapNodeIndices does.
				m_IndividualArray[m_SpatialSorted[l]].SetSpatialIndex(l);
				m_IndividualArray[m_SpatialSorted[r]].SetSpatialIndex(r);

				l = l + 1;
				while (PointLessThan(new Point(GetX(m_SpatialSorted[l]), GetY(m_SpatialSorted[l])), pivot, true)) l = l + 1;
				do 
				{
					r = r - 1;
				}
				while (PointLessThan(pivot,  new Point(GetX (m_SpatialSorted[r]), GetY (m_SpatialSorted[r])), false));
			}
			
			// Moving the pivot to r leaves every point at or before r not greater than it, and
			// every point after r greater.
			tmp = m_SpatialSorted[r];
			m_SpatialSorted[r] = m_SpatialSorted[beg];
			m_SpatialSorted[beg] = tmp;

			m_IndividualArray[m_SpatialSorted[r]].SetSpatialIndex(r);
			m_IndividualArray[m_SpatialSorted[beg]].SetSpatialIndex(beg);

			return r;
		}

		protected void SelectionSort(long beg, long end)
		{
			// Used for short ranges. The comparison is strict, so among equal points the first one
			// found stays the minimum.
			for (long i = beg; i < end; i++)
			{
				long min = i;
				Point minPt = new Point (GetX(m_SpatialSorted[i]), GetY(m_SpatialSorted[i]));

				for (long j = i + 1; j <= end; j++)
				{
					if (PointLessThan (new Point (GetX(m_SpatialSorted[j]), GetY(m_SpatialSorted[j])), minPt, false))
					{
						min = j;
						minPt = new Point (GetX(m_SpatialSorted[j]), GetY(m_SpatialSorted[j]));
					}
				}
				
				long temp = m_SpatialSorted[min];
				m_SpatialSorted[min] = m_SpatialSorted[i];
				m_SpatialSorted[i] = temp;

				m_IndividualArray[m_SpatialSorted[min]].SetSpatialIndex(min);
				m_IndividualArray[m_SpatialSorted[i]].SetSpatialIndex(i);
			}
		}
		
		public void QuickSortIndexArray ()
		{
			// With zero individuals the range is 0 to -1, and QuickSort passes it to a
			// SelectionSort that does nothing.
			this.QuickSort (0, m_NumIndividuals - 1);
		}

		protected void QuickSort (long beg, long end)
		{
			// Ranges of up to nine elements, where end - beg < 9, go to SelectionSort. An empty
			// range such as p + 1 to p also ends there, with no iterations.
			if (end == beg)
				return;
			
			long thresh = 9;

			if (end - beg < thresh)
			{
				this.SelectionSort(beg, end);
				return;
			}
			
			long p = this.Pivot(beg, end); // Get a pivot and split the bins

			this.QuickSort(beg, p-1);
			this.QuickSort(p+1, end);
		}

		/// <summary>
		/// individualIndex is an array index. The history variant tests a step's stored variable
		/// array instead.
		/// </summary>
		public bool TestIndividualAgainstCriteria(long individualIndex, int criteriaIndex, IndividualCriteriaList crit)
		{
			return crit.TestCriteria(m_IndividualArray[individualIndex], criteriaIndex);
		}
		public bool TestHistoryIndividualAgainstCriteria(long timeStep, long individualIndex, int criteriaIndex, IndividualCriteriaList crit)
		{
			return crit.TestCriteria(m_History.GetVarArray(timeStep, individualIndex), criteriaIndex);
		}

		protected int GetDistance(int x1, int y1, int x2, int y2)
		{
			// Euclidean distance rounded to the nearest integer by Convert.ToInt32. For example,
			// (0, 0) to (3, 4) is 5 and (0, 0) to (1, 1) is 1. A point at a true distance of 5.4
			// therefore counts for radius 5.
			return Convert.ToInt32(Math.Sqrt(Math.Pow(x1 - x2, 2.0) + Math.Pow(y1 - y2, 2.0)));
		}
		protected bool PointInRect(int x, int y, Rectangle r)
		{
			// Both edges are inclusive. System.Drawing.Rectangle's Right and Bottom are X + Width
			// and Y + Height, so (0, 0, 10, 10) contains (10, 10).
			return (x >= r.X && x <= r.Right && y >= r.Y && y <= r.Bottom);
		}
		

		
		// --- Count the number of individuals at location (x,y) in the spatial ordered list.
		
		public long FindIndividualCountAtLocation(int x, int y, int radius, long startIndex, long endIndex)
		{
			// Counts matches within a circle over ranks startIndex to endIndex. Ranks more than
			// radius to the left in x are skipped. Because ranks rise in x, the first rank more
			// than radius to the right ends the scan.
			long count = 0;
			
			long index = startIndex;
			while (index <= endIndex)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						count ++;
				}
				else if (this.GetX(m_SpatialSorted[index]) - x > radius)
				{
					break; // Without reaching middle - stop searching
				}
				
				index ++;
			}
			
			return count;
		}

		public long FindIndividualCountAtLocation(Rectangle r, long startIndex, long endIndex)
		{
			// Checks every rank in the range, with no early stop.
			long count = 0;
			
			long index = startIndex;
			while (index <= endIndex)
			{
				if (this.PointInRect(GetX (m_SpatialSorted[index]), GetY(m_SpatialSorted[index]), r))
					count ++;
				
				index ++;
			}
			
			return count;
		}
		
		public long FindIndividualCountAtLocation(int x, int y, int radius)
		{
			long count = 0;

			long foundat = -1;
			
			long middle;
			// The scan starts at rank 0 unless the corner (x - radius, y - radius) sorts after the
			// middle rank, in which case it starts at the middle rank. It then moves forward to
			// the first rank within the radius.
			if (this.PointLessThan(x - radius, y - radius, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;

			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
					{
						foundat = index;
						break;
					}
				}
				else if (this.GetX(m_SpatialSorted[index]) - x > radius)
				{
					break; // Without reaching middle - stop searching
				}
			}

			if (foundat < 0)
				return 0;

			count ++;

			// Widens backward from the first match while ranks stay within radius in x.
			for (long index = foundat - 1; index >= 0; index --)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						count ++;
				}
				
				else break;
			}

			// Widens forward while ranks stay within radius to the right in x. The first rank
			// beyond that ends the count.
			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) - x <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						count ++;
				}
				else break;
			}
			
			return count;
		}

		public long FindIndividualCountAtLocation(Rectangle r)
		{
			long count = 0;
			
			long foundat = -1;
			
			long middle;
			// When the top-left corner sorts after the middle rank, every rank up to the middle
			// has x < r.X, or the same x with y < r.Y, so none of them can lie inside the
			// rectangle. That is why only forward scanning is needed.
			if (this.PointLessThan(r.X, r.Y, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;
			
			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > r.Right)
				{
					break;
				}
				else if (this.PointInRect(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index]), r))
				{
					foundat = index;
					break;
				}
			}
			
			if (foundat < 0)
				return 0;
			
			count ++;
			
			// Ranks are in ascending x, so the first x past r.Right ends the count.
			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > r.Right)
					break;
					
				if (this.PointInRect(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index]), r))
					count ++;
			}
			
			return count;
		}

		public long FindIndividualCountAtLocation(EllipseClass el)
		{
			long count = 0;
			
			long foundat = -1;
			
			long middle;
			// Using int.MinValue as y makes the comparison depend on x alone. The scan starts at
			// the middle rank only when that rank's x is below el.Left().
			if (this.PointLessThan(el.Left(), int.MinValue, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;
			
			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > el.Right())
				{
					break;
				}
				else if (el.PointInEllipse(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index])))
				{
					foundat = index;
					break;
				}
			}
			
			if (foundat < 0)
				return 0;
			
			count ++;
			
			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > el.Right())
					break;
					
				if (el.PointInEllipse (GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index])))
					count ++;
			}
			
			return count;
		}

		// --- Count the number of individuals at location (x,y) in a history time step:

		public long FindIndividualCountAtLocation(long timeStep, int x, int y, int radius)
		{
			// A history step has no rank order, so every individual in it is tested through the
			// history readers. m_History must be set.
			long count = 0;

			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (this.GetDistance(x, y, this.GetX(timeStep, index), this.GetY(timeStep, index)) <= radius)
					count ++;
			}

			return count;
		}

		public long FindIndividualCountAtLocation(long timeStep, Rectangle r)
		{
			long count = 0;

			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (this.PointInRect(GetX(timeStep, index), GetY(timeStep, index), r))
					count ++;
			}

			return count;
		}

		public long FindIndividualCountAtLocation(long timeStep, EllipseClass el)
		{
			long count = 0;

			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (el.PointInEllipse (GetX (timeStep, index), GetY (timeStep, index)))
					count ++;
			}

			return count;
		}
		
		// --- Count the number of individuals at location (x,y) in a history time step, also returning an array of these individuals:

		public long FindIndividualCountAtLocation(long timeStep, int x, int y, int radius, out long[] indices)
		{
			long count = 0;
			// The array is sized to the whole step. Only the first count entries are filled, and
			// the rest stay 0.
			indices = new long[m_History.GetNumIndividuals(timeStep)];

			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (this.GetDistance(x, y, this.GetX(timeStep, index), this.GetY(timeStep, index)) <= radius)
				{
					indices[count] = index;
					count ++;
				}
			}

			return count;
		}

		public long FindIndividualCountAtLocation(long timeStep, Rectangle r, out long[] indices)
		{
			long count = 0;
			indices = new long[m_History.GetNumIndividuals(timeStep)];
			
			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (this.PointInRect(GetX(timeStep, index), GetY(timeStep, index), r))
				{
					indices[count] = index;
					count ++;
				}
			}
			
			return count;
		}

		public long FindIndividualCountAtLocation(long timeStep, EllipseClass el, out long[] indices)
		{
			long count = 0;
			indices = new long[m_History.GetNumIndividuals(timeStep)];
			
			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (el.PointInEllipse (GetX (timeStep, index), GetY (timeStep, index)))
				{
					indices[count] = index;
					count ++;
				}
			}
			
			return count;
		}


		public long[] FindIndividualsByIndexAtLocation (int x, int y, int radius)
		{
			// Uses the same rank search as the circle count, but collects ranks in the order first
			// match, backward matches, then forward matches. Returns null instead of an empty
			// array when nothing is found.
			long foundat = -1;

			ArrayList list = new ArrayList ();
			
			long middle;
			if (this.PointLessThan(x - radius, y - radius, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;

			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
					{
						foundat = index;
						break;
					}
				}
				else if (this.GetX(m_SpatialSorted[index]) - x > radius)
				{
					break; // Without reaching middle - stop searching
				}
			}
			
			if (foundat < 0)
				return null;
			
			list.Add (foundat);
			
			for (long index = foundat - 1; index >= 0; index --)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						list.Add (index);
				}
				
				else break;
			}

			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) - x <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						list.Add (index);
				}
				else break;
			}
			
			if (list.Count == 0)
				return null;
			
			long[] indices = new long[list.Count];

			for (int i = 0; i < list.Count; i ++)
				indices[i] = m_SpatialSorted[Convert.ToInt64(list[i])];

			return indices;
		}

		public Individual[] FindIndividualsAtLocation (int x, int y, int radius)
		{
			// Same search as FindIndividualsByIndexAtLocation, returning the individuals
			// themselves in the same order.
			long foundat = -1;
			
			ArrayList list = new ArrayList ();
			
			long middle;
			if (this.PointLessThan(x - radius, y - radius, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;

			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
					{
						foundat = index;
						break;
					}
				}
				else if (this.GetX(m_SpatialSorted[index]) - x > radius)
				{
					break; // Without reaching middle - stop searching
				}
			}
			
			if (foundat < 0)
				return null;

			list.Add (foundat);

			for (long index = foundat - 1; index >= 0; index --)
			{
				if (x - this.GetX(m_SpatialSorted[index]) <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						list.Add (index);
				}
				
				else break;
			}

			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) - x <= radius)
				{
					if (this.GetDistance(x, y, this.GetX(m_SpatialSorted[index]), this.GetY(m_SpatialSorted[index])) <= radius)
						list.Add (index);
				}
				else break;
			}
			
			if (list.Count == 0)
				return null;
			
			Individual[] indArray = new Individual[list.Count];
			
			for (int i = 0; i < list.Count; i ++)
				indArray[i] = m_IndividualArray[m_SpatialSorted[Convert.ToInt64(list[i])]];
			
			return indArray;
		}

		public Individual[] FindIndividualsAtLocation (Rectangle r)
		{
			// Uses the same corner-based start and forward-only scan as the rectangle count,
			// returning individuals or null.
			ArrayList list = new ArrayList ();
			
			long middle;
			if (this.PointLessThan(r.X, r.Y, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;
			
			long foundat = -1;
			
			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > r.Right)
				{
					break;
				}
				else if (this.PointInRect(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index]), r))
				{
					foundat = index;
					break;
				}
			}
			
			if (foundat < 0)
				return null;
			
			list.Add (foundat);
			
			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > r.Right)
					break;
					
				if (this.PointInRect(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index]), r))
					list.Add (index);
			}
			
			if (list.Count == 0)
				return null;
			
			Individual[] indArray = new Individual[list.Count];
			
			for (int i = 0; i < list.Count; i ++)
				indArray[i] = m_IndividualArray[m_SpatialSorted[Convert.ToInt64(list[i])]];
			
			
			return indArray;
		}

		public Individual[] FindIndividualsAtLocation (EllipseClass el)
		{
			// Uses the same x-only start and forward scan as the ellipse count, returning
			// individuals or null.
			ArrayList list = new ArrayList ();

			long foundat = -1;
			
			long middle;
			if (this.PointLessThan(el.Left(), int.MinValue, GetX (m_SpatialSorted[m_NumIndividuals / 2]), GetY (m_SpatialSorted[m_NumIndividuals / 2]), true))
				middle = 0;
			else
				middle = m_NumIndividuals / 2;
			
			for (long index = middle; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > el.Right())
				{
					break;
				}
				else if (el.PointInEllipse(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index])))
				{
					foundat = index;
					break;
				}
			}
			
			if (foundat < 0)
				return null;
			
			list.Add (foundat);
			
			for (long index = foundat + 1; index < m_NumIndividuals; index ++)
			{
				if (this.GetX(m_SpatialSorted[index]) > el.Right())
					break;
				
				if (el.PointInEllipse(GetX (m_SpatialSorted[index]), GetY (m_SpatialSorted[index])))
					list.Add (index);
			}
			
			if (list.Count == 0)
				return null;
			
			Individual[] indArray = new Individual[list.Count];
			
			for (int i = 0; i < list.Count; i ++)
				indArray[i] = m_IndividualArray[m_SpatialSorted[Convert.ToInt64(list[i])]];
			
			return indArray;
		}

		public long[] FindIndividualsAtLocation (long timeStep, int x, int y, int radius)
		{
			// Returns the step's own indexes in ascending order, or null when none are inside.
			ArrayList list = new ArrayList ();

			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (this.GetDistance(x, y, this.GetX(timeStep, index), this.GetY(timeStep, index)) <= radius)
				{
					list.Add (index);
				}
			}
			
			if (list.Count == 0)
				return null;
			
			long[] indices = new long[list.Count];		

			for (int i = 0; i < list.Count; i ++)
				indices[i] = Convert.ToInt64(list[i]);
			
			return indices;
		}
		
		public long[] FindIndividualsAtLocation (long timeStep, Rectangle r)
		{
			ArrayList list = new ArrayList ();
			
			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (this.PointInRect(GetX(timeStep, index), GetY(timeStep, index), r))
				{
					list.Add (index);
				}
			}
			
			if (list.Count == 0)
				return null;
			
			long[] indices = new long[list.Count];		
			
			for (int i = 0; i < list.Count; i ++)
				indices[i] = Convert.ToInt64(list[i]);
			
			return indices;
		}
		
		public long[] FindIndividualsAtLocation (long timeStep, EllipseClass el)
		{
			ArrayList list = new ArrayList ();
			
			for (long index = 0; index < m_History.GetNumIndividuals(timeStep); index ++)
			{
				if (el.PointInEllipse (GetX (timeStep, index), GetY (timeStep, index)))
				{
					list.Add (index);
				}
			}
			
			if (list.Count == 0)
				return null;
			
			long[] indices = new long[list.Count];		
			
			for (int i = 0; i < list.Count; i ++)
				indices[i] = Convert.ToInt64(list[i]);
			
			return indices;
		}

		public long FindIndividualCountAtLocationHistoryTotal(long timeStepStart, long timeStepEnd, int x, int y, int radius)
		{
			// Sums counts over steps timeStepStart to timeStepEnd inclusive, where a negative end
			// means through the last simulated step. When the range reaches that last step, it is
			// counted from the current individuals and the history loop stops one step earlier.
			// For example, 4 history steps give 5 simulated steps: end -1 becomes 4, the current
			// population is counted, and steps 0–3 come from history.
			long count = 0;

			if (timeStepEnd < 0)
				timeStepEnd = NumTimeStepsSimulated() - 1;

			// With no history, NumTimeStepsSimulated is -1, so a negative end becomes -2 and
			// matches here. Only the current population is counted, and the history loop never
			// runs.
			if (timeStepEnd == NumTimeStepsSimulated() - 1)
			{
				timeStepEnd --;
				count = this.FindIndividualCountAtLocation(x, y, radius);
			}

			for (long timeStep = timeStepStart; timeStep <= timeStepEnd; timeStep ++)
				count += this.FindIndividualCountAtLocation(timeStep, x, y, radius);

			return count;
		}
		
		/// <summary>
		/// Rectangle form of the circle total, with the same handling of a negative end and of the
		/// current step.
		/// </summary>
		public long FindIndividualCountAtLocationHistoryTotal(long timeStepStart, long timeStepEnd, Rectangle r)
		{
			long count = 0;

			if (timeStepEnd < 0)
				timeStepEnd = NumTimeStepsSimulated() - 1;

			if (timeStepEnd == NumTimeStepsSimulated() - 1)
			{
				timeStepEnd --;
				count = this.FindIndividualCountAtLocation(r);
			}
			
			for (long timeStep = timeStepStart; timeStep <= timeStepEnd; timeStep ++)
				count += this.FindIndividualCountAtLocation(timeStep, r);
			
			return count;
		}
		
		/// <summary>
		/// Ellipse form of the circle total, with the same handling of a negative end and of the
		/// current step.
		/// </summary>
		public long FindIndividualCountAtLocationHistoryTotal(long timeStepStart, long timeStepEnd, EllipseClass el)
		{
			long count = 0;

			if (timeStepEnd < 0)
				timeStepEnd = NumTimeStepsSimulated() - 1;

			if (timeStepEnd == NumTimeStepsSimulated() - 1)
			{
				timeStepEnd --;
				count = this.FindIndividualCountAtLocation(el);
			}
			
			for (long timeStep = timeStepStart; timeStep <= timeStepEnd; timeStep ++)
				count += this.FindIndividualCountAtLocation(timeStep, el);
			
			return count;
		}
	}
}
