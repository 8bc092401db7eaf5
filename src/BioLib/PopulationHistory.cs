/*
 * Stores, for each time step, jagged arrays of individuals' integer X and Y, their names, and an
 * optional row of extra variable values per individual. A history is filled either through the
 * step-count constructor followed by SetNumIndividuals for each step and then SetData, SetName and
 * SetVariable, or by parsing an XML history node. That node has the layout ToXML writes:
 * VariableName elements, then per TimeStep comma-separated Name, X, Y and one AdditionalVar per
 * variable. The length of m_X is the step count, and AddTimeSteps reallocates every array to add
 * empty steps before or after the existing ones.
 */
using System;
using System.Xml.XPath;
using System.Xml;

namespace BioLib
{
	public class PopulationHistory
	{
		/// <summary>
		/// Indexed [timeStep][individual]; a step's inner array stays null until that step is
		/// sized.
		/// </summary>
		private int[][] m_X;
		private int[][] m_Y;
		private string[][] m_Name;
		private string[] m_VarNames;
		/// <summary>
		/// Indexed [timeStep][individual][varIndex]; stays null when the step-count constructor
		/// gets null variable names.
		/// </summary>
		private object[][][] m_Vars;

		/// <summary>
		/// Only the outer per-step arrays are allocated, so SetNumIndividuals must run for a step
		/// before any setter or getter touches it.
		/// </summary>
		public PopulationHistory(long numTimeSteps, string[] trackVars)
		{
			InitArrays(numTimeSteps,trackVars);
		}

		/// <summary>
		/// Parses a history node; on a count mismatch it returns early, leaving later steps with
		/// null arrays that CheckValid reports.
		/// </summary>
		public PopulationHistory(XPathNodeIterator iterHistory,
			DataTypes.DataTypesEnum[] varTypeList)
		{
			int i, j, k;
			
			// setup the arrays
			XPathNavigator Nav;
			Nav = iterHistory.Current.Clone();
			
			XPathNodeIterator iterRecord;

			#region parse the variable names

			iterRecord = Nav.Select("VariableName");
			
			int numVars = iterRecord.Count;
			string[] varNames = new string[numVars];

			// There must be at least one type per VariableName, otherwise the constructor returns
			// before any array is allocated.
			if((varTypeList!=null) && 
				(varTypeList.Length < numVars))
				return;
			
			for(i=0;i<numVars;i++)
			{
				iterRecord.MoveNext();
				varNames[i] = iterRecord.Current.Value;
			}
			#endregion

			#region parse the time steps

			iterRecord = Nav.Select("TimeStep");
			int numHistoryRecs = iterRecord.Count;
			
			// varNames is never null here, so m_Vars is allocated even when the node declares no
			// variables.
			InitArrays(numHistoryRecs,varNames );

			for(i=0;i<numHistoryRecs;i++)
			{
				iterRecord.MoveNext();

				XPathNavigator navTimeStep = iterRecord.Current.Clone();
				XPathNodeIterator iterData;
				iterData = navTimeStep.Select("Name");	

				iterData.MoveNext();
				string strData = iterData.Current.Value;
				int numIndividuals;
				char[] delimiterChars = { ',' };
				string[] values = strData.Split(delimiterChars);
				// Splitting an empty string yields one empty entry, so values.Length alone would
				// report 1 individual for an empty step.
				numIndividuals = (navTimeStep.SelectSingleNode("X").Value.Length==0)?0:values.Length; // a step with no individuals has no x

				m_Name[i] = new string[numIndividuals];
				m_X[i] = new int[numIndividuals];
				m_Y[i] = new int[numIndividuals];

				if(m_VarNames!=null)
				{
					m_Vars[i] = new object[numIndividuals][];
					for(j=0;j<numIndividuals;j++)
						m_Vars[i][j] = new object[numVars];
				}
				if(numIndividuals==0)
					continue;
				
				if(values.Length != numIndividuals)
					return;

				for(j=0;j<values.Length;j++)
					m_Name[i][j] = values[j];

				iterData = navTimeStep.Select("X");	

				iterData.MoveNext();
				strData = iterData.Current.Value;

				values = strData.Split(delimiterChars);
				// The X list must have exactly one entry per name; Convert.ToInt32 below throws on
				// non-numeric text instead of defaulting.
				if(values.Length != numIndividuals)
					return;

				for(j=0;j<values.Length;j++)
					m_X[i][j] = Convert.ToInt32(values[j]);


				iterData = navTimeStep.Select("Y");	

				iterData.MoveNext();
				strData = iterData.Current.Value;

				values = strData.Split(delimiterChars);
				if(values.Length != numIndividuals)
					return;

				for(j=0;j<values.Length;j++)
					m_Y[i][j] = Convert.ToInt32(values[j]);

				if(numVars>0)
				{
					iterData = navTimeStep.Select("AdditionalVar");
					// One AdditionalVar element is required per VariableName, and the k-th one is
					// stored at variable index k.
					if(iterData.Count!=numVars)
						return;


					for(k=0;k<iterData.Count;k++)
					{
						iterData.MoveNext();
						strData = iterData.Current.Value;


						values = strData.Split(delimiterChars);
						// Extra values beyond the individual count are ignored, so only a short
						// list aborts parsing.
						if(values.Length < numIndividuals )
							return;

						// Without a type list every variable is kept as the raw string; typed
						// conversions that fail store false or zero instead of throwing.
						switch((varTypeList==null)?DataTypes.DataTypesEnum.StringData:varTypeList[k])
						{
							case DataTypes.DataTypesEnum.BooleanData:
								for(j=0;j<numIndividuals;j++)
								{
									try{
										m_Vars[i][j][k] = Convert.ToBoolean(values[j]);
									}
									catch{
										m_Vars[i][j][k] = false;
									}
								}
								break;
							case DataTypes.DataTypesEnum.DoubleData:
								for(j=0;j<numIndividuals;j++)
								{
									try{
										m_Vars[i][j][k] = Convert.ToDouble(values[j]);
									}
									catch{
										m_Vars[i][j][k] = 0;
									}
								}
								break;
							case DataTypes.DataTypesEnum.LongData:
								for(j=0;j<numIndividuals;j++)
								{
									try{
										m_Vars[i][j][k] = Convert.ToInt64(values[j]);
									}
									catch
									{
										m_Vars[i][j][k] = 0;
									}
								}
								break;
							case DataTypes.DataTypesEnum.StringData:
								for(j=0;j<numIndividuals;j++)
								{
									m_Vars[i][j][k] = values[j];
								}
								break;
							// Types with no parsing case are stored as empty strings.
							default:
								for(j=0;j<numIndividuals;j++)
								{
									m_Vars[i][j][k] = string.Empty;
								}
								break;
						}
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// The variable names are copied, so later changes to the caller's array don't reach this
		/// history; with null names m_Vars and m_VarNames stay null.
		/// </summary>
		private void InitArrays(long numTimeSteps,string[] trackVars)
		{
			m_X = new int[numTimeSteps][];
			m_Y = new int[numTimeSteps][];
			m_Name = new string[numTimeSteps][];
			if(trackVars != null)
			{
				m_Vars = new object[numTimeSteps][][];
				m_VarNames = new string [trackVars.Length];
				trackVars.CopyTo(m_VarNames,0);
			}
		}
		/// <summary>
		/// Returns an empty string when every step has X and Y arrays, otherwise a message naming
		/// the first unsized step, or an exception's message if the arrays were never allocated.
		/// </summary>
		public string CheckValid()
		{
			try
			{
				for(long i=0; i<m_X.Length; i++)
				{
					if(m_X[i]==null)
						return "X Not initialized for time step " + i.ToString();
					if(m_Y[i]==null)
						return "Y not initialized for time step " + i.ToString();
				}
			return "";
			}catch(Exception e)
			{
				return e.Message;
			}
		}
		/// <summary>
		/// Replaces the step's arrays, so any data already set for that step is discarded.
		/// </summary>
		public void SetNumIndividuals(long timeStep, long numIndividuals)
		{
			m_X[timeStep] = new int[numIndividuals];
			m_Y[timeStep] = new int[numIndividuals];
			if(m_Name!=null)
				m_Name[timeStep] = new string[numIndividuals];
			if(m_VarNames!=null)
			{
				m_Vars[timeStep] = new object[numIndividuals][];
				for(long i=0; i<numIndividuals; i++)
				{
					m_Vars[timeStep][i] = new object[m_VarNames.Length];
				}
			}
		}
		public void SetData(long timeStep, long individualIndex,
			int x, int y)
		{
			//assumes time step and individual index are valid.
			m_X[timeStep][individualIndex] = x;
			m_Y[timeStep][individualIndex] = y;
		}

		/// <summary>
		/// A name for a step that hasn't been sized is ignored.
		/// </summary>
		public void SetName(long timeStep, long individualIndex,
			string name)
		{
			if(m_Name!=null)
				if(m_Name[timeStep]!=null)
					m_Name[timeStep][individualIndex] = name;
		}

		/// <summary>
		/// Ignored when no variables are tracked or the step or individual isn't sized; an
		/// out-of-range varIndex still throws.
		/// </summary>
		public void SetVariable(long timeStep, long individualIndex,
			int varIndex, object varVal)
		{
			if(m_Vars != null)
				if(m_Vars[timeStep]!=null)
					if(m_Vars[timeStep][individualIndex]!=null)
						m_Vars[timeStep][individualIndex][varIndex] = varVal;
		}
		public long GetNumTimeSteps()
		{
			return m_X.Length;
		}

		public long GetNumIndividuals(long timeStep)
		{
			return m_X[timeStep].Length;
		}

		public int GetX(long timeStep, long individualIndex)
		{
			return m_X[timeStep][individualIndex];
		}

		public int GetY(long timeStep, long individualIndex)
		{
			return m_Y[timeStep][individualIndex];
		}

		public string GetName(long timeStep, long individualIndex)
		{
			return m_Name[timeStep][individualIndex];
		}

		public string GetVarName(int varIndex)
		{
			return m_VarNames[varIndex];
		}

		public object GetVar(long timeStep, long individualIndex,
			int varIndex)
		{
			return m_Vars[timeStep][individualIndex][varIndex];
		}

		public object[] GetVarArray(long timeStep, long individualIndex)
		{
			return m_Vars[timeStep][individualIndex];
		}

		/// <summary>
		/// Linear search returning the first matching index or -1; for names "a","b","a", looking
		/// up "a" gives 0.
		/// </summary>
		public long GetIndexFromName(long timeStep, string name)
		{
			long i = 0;
			long foundIndex = -1;
			while(i<m_Name[timeStep].Length && foundIndex < 0)
			{
				if(m_Name[timeStep][i].Equals(name))
				{
					foundIndex = i;
				}
				else
				{
					i++;
				}
			}
			return foundIndex;
		}


		public void AddTimeSteps(long numTimeSteps)
		{
			AddTimeSteps(numTimeSteps, false);
		}

		/// <summary>
		/// Copies every step into temporaries, reallocates all arrays with the larger count, then
		/// copies back shifted by first; every existing step must already be sized, because its m_X
		/// length is read.
		/// </summary>
		public void AddTimeSteps(long numTimeSteps, bool inPast)
		{
			long n = m_X.Length;
			long m = numTimeSteps + n;
			long first = inPast ? numTimeSteps : 0; // new steps in the past go before the existing ones
			int[][] oX = new int[m][];
			int[][] oY = new int[m][];
			string[][] oName = new string[m][];
			object[][][] oVar = new object[m][][];

			for(long i=0; i<n; i++)
			{
				oX[i] = new int[m_X[i].Length];
				oY[i] = new int[m_X[i].Length];
				oName[i] = new string[m_X[i].Length];
				oVar[i] = new object[m_X[i].Length][];
				for(long j=0; j<m_X[i].Length; j++)
				{
					oX[i][j] = m_X[i][j];
					oY[i][j] = m_Y[i][j];
					oName[i][j] = m_Name[i][j];
					if(m_VarNames!=null)
					{
						oVar[i][j] = new object[m_Vars[i][j].Length];
						for(int k=0; k<m_Vars[i][j].Length; k++)
						{
							oVar[i][j][k]=m_Vars[i][j][k];
						}
					}
				}
			}
			m_X = new int[m][];
			m_Y = new int[m][];
			m_Name = new string[m][];
			m_Vars = new object[m][][];

			for(long i=0; i<n; i++)
			{
				// With 3 steps and 2 added in the past, old steps 0..2 land at 2..4 and steps 0..1
				// stay unsized.
				long t = first + i;
				m_X[t] = new int[oX[i].Length];
				m_Y[t] = new int[oX[i].Length];
				m_Name[t] = new string[oX[i].Length];
				m_Vars[t] = new object[oX[i].Length][];
				for(long j=0; j<m_X[t].Length; j++)
				{
					m_X[t][j] = oX[i][j];
					m_Y[t][j] = oY[i][j];
					m_Name[t][j] = oName[i][j];
					if(m_VarNames!=null)
					{
						m_Vars[t][j] = new object[oVar[i][j].Length];
						for(int k=0; k<m_Vars[t][j].Length; k++)
						{
							m_Vars[t][j][k]=oVar[i][j][k];
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes the layout the XML constructor parses, appending to historyNode; every step must
		/// be sized because each step's array lengths are read.
		/// </summary>
		public void ToXML(XmlDocument doc, XmlElement historyNode)
		{
			long numTimeSteps = m_X.Length;
			int numVars;
			if(m_VarNames!=null)
				numVars = m_VarNames.Length;
			else
				numVars = 0;
			for(int i=0; i<numVars; i++)
			{
				XmlElement varNameElement = doc.CreateElement("VariableName");
				varNameElement.InnerText = m_VarNames[i];
				historyNode.AppendChild(varNameElement);
			}

			for(int i=0; i<numTimeSteps; i++)
			{
				XmlElement timeRecord = doc.CreateElement("TimeStep");
				historyNode.AppendChild(timeRecord);
				XmlElement nameRecord = doc.CreateElement("Name");
				timeRecord.AppendChild(nameRecord);

				string strData="";
				for(int j=0; j<m_Name[i].Length; j++)
				{
					strData +=m_Name[i][j] + ",";
				}
				// Each value is followed by a comma, and the final one is cut off; Math.Max keeps
				// the length at 0 for an empty step, e.g. X values 3 and 7 give "3,7" and no
				// values give "".
				nameRecord.InnerText = strData.Substring(0, Math.Max(strData.Length-1, 0));
				
				XmlElement xRecord = doc.CreateElement("X");
				timeRecord.AppendChild(xRecord);
				strData = "";
				for(int j=0; j<m_X[i].Length; j++)
				{
					strData = strData + m_X[i][j].ToString() + ",";
				}
				xRecord.InnerText = strData.Substring(0,Math.Max(strData.Length-1,0));
					
				XmlElement yRecord = doc.CreateElement("Y");
				timeRecord.AppendChild(yRecord);
				strData = "";
				for(int j=0; j<m_Y[i].Length; j++)
				{
					strData = strData + m_Y[i][j].ToString() + ",";
				}
				yRecord.InnerText = strData.Substring(0,Math.Max(strData.Length-1,0));
				for(int j=0; j<numVars; j++)
				{
					XmlElement varRecord = doc.CreateElement("AdditionalVar");
					timeRecord.AppendChild(varRecord);
					strData = "";
					// Here k walks individuals and j picks the variable, so one element holds a
					// single variable across all individuals; null values leave an empty slot
					// between commas.
					for(int k=0; k<m_Vars[i].Length; k++)
					{
						if(m_Vars[i][k][j]==null)
							strData = strData + ",";
						else
							strData = strData + m_Vars[i][k][j].ToString() + ",";
					}
					varRecord.InnerText = strData.Substring(0,Math.Max(strData.Length-1,0));
					
				}
			}
		}
	}
}
