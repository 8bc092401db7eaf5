/*
 * Parses, evaluates and writes back lists of selection criteria over an individual's additional
 * variables. Each criterion is a chain of clauses of the form variable, operator, value, with each
 * later clause preceded by a joiner. The clauses are stored in parallel jagged arrays indexed
 * [criterion][clause]. BuildCriteria, called directly or by the XML constructor, must run before
 * any Get or Test method, because until then the arrays are null. TestCriteriaExclusive returns
 * the first criterion an individual meets.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace BioLib
{
	public class IndividualCriteriaList
	{
		private object[][] m_CriteriaVal;
		private int[][] m_CriteriaVarIndex;
		private int[][] m_CriteriaOp;
		/// <summary>
		/// Entry [i][0] is never set and stays 0. The joiner at [i][c] links clause c to clause
		/// c-1.
		/// </summary>
		private int[][] m_CriteriaANDOR;
		private Comparer m_Comp;

		public IndividualCriteriaList()
		{
			m_Comp=Comparer.Default;
		}

		/// <summary>
		/// Parses the text of every Criteria child against popRef's variables. The first criterion
		/// that fails throws ArgumentException naming its position and text.
		/// </summary>
		public IndividualCriteriaList(XPathNavigator Nav, XmlDocument doc, Population popRef)
		{
			XPathNodeIterator iter;
			int i;
			string[] critList;

			m_Comp=Comparer.Default;
	
			iter=Nav.Select("Criteria");
			critList=new string[iter.Count];							
			i=0;
			while (iter.MoveNext())
			{
				critList[i++]=iter.Current.Value;
			}
			i=BuildCriteria(popRef, critList);
			if (i>=0)
				throw new ArgumentException("Criteria "+i.ToString()+" is not valid: "+critList[i]);
		}

		public object GetVal(int index, int subIndex)
		{
			return m_CriteriaVal[index][subIndex];
		}

		public int GetVarIndex(int index, int subIndex)
		{
			return m_CriteriaVarIndex[index][subIndex];
		}

		public int GetOp(int index, int subIndex)
		{
			return m_CriteriaOp[index][subIndex];
		}

		public int GetAndOr(int index, int subIndex)
		{
			return m_CriteriaANDOR[index][subIndex];
		}

		public int BuildCriteria(Population popRef, string[] critList)
		{
			int i;
			int n;
			int c;
			int m;
			string[] tSplit;
			Operators ops;
			int len;
			int temp;
			int j;
			int place;
			string s;
			ArrayList a;

			// Each call replaces all the arrays, so earlier criteria are lost even if this call
			// fails. It returns -1 on success; otherwise it returns the index of the first bad
			// criterion and leaves the arrays only partly filled.
			n=critList.Length;
			m_CriteriaVal=new object[n][];
			m_CriteriaVarIndex=new int[n][];
			m_CriteriaOp=new int[n][];
			m_CriteriaANDOR=new int[n][];
			ops=new Operators();
			for (i=0;i<n;i++)
			{
				// count occurrences of " (for quoted strings)
				// make sure that there's an even number of quotes
				// split whereever there is a space, unless inside quotes
				// 1. simple split
				// 2. inside quotes, combine the entries without the quotes
				len=0;
				temp=critList[i].IndexOf("\""); // count quotes
				while (temp>-1)
				{
					len++;
					temp=critList[i].IndexOf("\"",temp+1);
				}
				// Without quotes the text is split on single spaces, so two spaces in a row
				// produce an empty token and change the token count.
				if (len==0) // no strings with spaces -- simple split
				{
					tSplit=critList[i].Split(' ');
				}
				else if ((len%2)!=0) // can't be right if odd
					return i;
				else
				{
					// A token that starts with a quote either ends with one or runs on to the next
					// quote in the whole string, and the quotes are dropped. Example: Species =
					// "red fox" yields the tokens Species, = and red fox.
					a=new ArrayList();
					j=0;
					while (j>=0 && j<critList[i].Length)
					{
						place=critList[i].IndexOf(" ", j);
						if (place<0)
							place=critList[i].Length;
						s=critList[i].Substring(j,place-j).Trim();
						len=s.IndexOf("\"");
						if (len>0) // quote should be the first character
							return i;
						if (len==0)
						{
							// march to next quote
							len=s.IndexOf("\"",len+1);
							if (len<0)
							{
								// need to move on to next space
								place=critList[i].IndexOf("\"",place+1);
								if (place<0)
									return i;
								s=critList[i].Substring(j+1,place-j-1).Trim();
								place++; // the next space follows the closing quote
							}
							else if (len==s.Length-1)
							{
								s=s.Substring(1,s.Length-2).Trim();
							}
							else
								return i;
						}
						a.Add(s);
						j=place+1;
					}
					tSplit=new string[a.Count];
					for (len=0;len<a.Count;len++)
						tSplit[len]=a[len].ToString();

				}

				// n clauses need 4n-1 tokens. Example: 7 tokens give m=(7+1)/4=2 clauses, and the
				// second clause reads its joiner from token 3, its variable from token 4, its
				// operator from token 5 and its value from token 6.
				if ((tSplit.Length%4)!=3) // make sure that we have this %4 to account for the end condition
					return i;
				m=(tSplit.Length+1)/4;
				m_CriteriaVal[i]=new object[m];
				m_CriteriaVarIndex[i]=new int[m];
				m_CriteriaOp[i]=new int[m];
				m_CriteriaANDOR[i]=new int[m];
				m_CriteriaVarIndex[i][0]=popRef.GetAddlVarIndexFromName(tSplit[0]);
				m_CriteriaOp[i][0]=ops.GetOperator(tSplit[1]);
				// The value text is converted to the variable's own type so TestVal compares like
				// with like. A value that doesn't convert throws from Convert rather than
				// producing a returned index.
				m_CriteriaVal[i][0]=(m_CriteriaVarIndex[i][0]<0)?null:DataTypes.ObjectConvert(tSplit[2],popRef.GetAdditionalVarType(m_CriteriaVarIndex[i][0]));
				for (c=1;c<m;c++)
				{
					m_CriteriaANDOR[i][c]=ops.GetOperator(tSplit[c*4-1]);
					m_CriteriaVarIndex[i][c]=popRef.GetAddlVarIndexFromName(tSplit[c*4]);
					m_CriteriaOp[i][c]=ops.GetOperator(tSplit[c*4+1]);
					m_CriteriaVal[i][c]=(m_CriteriaVarIndex[i][c]<0)?null:DataTypes.ObjectConvert(tSplit[c*4+2],popRef.GetAdditionalVarType(m_CriteriaVarIndex[i][c]));
				}
				for (c=0;c<m;c++)
				{
					if (m_CriteriaANDOR[i][c]==-1 || m_CriteriaVarIndex[i][c]==-1 || m_CriteriaOp[i][c]==-1)
						return i; // error -- one of the entries couldn't be found
				}
			}
			return -1;
		}

		public int BuildCriteria(Population popRef,string critList)
		{
			string[] tmp={critList};

			return BuildCriteria(popRef, tmp);
		}

		public int GetNumCriteria()
		{
			return m_CriteriaVal.Length;
		}

		public int GetNumCriteriaElements(int index)
		{
			return m_CriteriaVal[index].Length;
		}

		/// <summary>
		/// Folds the clauses left to right with no precedence, so first Or second And third
		/// evaluates as (first Or second) And third. Every clause is tested, and any joiner other
		/// than And, AndNot or Or leaves the result unchanged.
		/// </summary>
		public bool TestCriteria(Individual ind, int criteriaIndex)
		{
			int i;
			bool retVal=false;
			bool val;

			for (i=0;i<m_CriteriaVal[criteriaIndex].Length;i++)
			{
				val=TestVal(ind.GetAddlVar(m_CriteriaVarIndex[criteriaIndex][i]), m_CriteriaVal[criteriaIndex][i], m_CriteriaOp[criteriaIndex][i]);
				if (i==0)
					retVal=val;
				else
				{
					switch (m_CriteriaANDOR[criteriaIndex][i])
					{
						case Operators.And:
							retVal=(retVal==false)?false:val;
							break;
						case Operators.AndNot:
							retVal=(retVal==true && val==false)?true:false;
							break;
						case Operators.Or:
							retVal=(retVal==true)?true:val;
							break;
					}
				}
			}
			
			return retVal;
		}

		/// <summary>
		/// The value array must follow the population's variable index order, because the stored
		/// variable indices address it directly.
		/// </summary>
		public bool TestCriteria(object[] varVals, int criteriaIndex)
		{
			int i;
			bool retVal=false;
			bool val;

			for (i=0;i<m_CriteriaVal[criteriaIndex].Length;i++)
			{
				val=TestVal(varVals[m_CriteriaVarIndex[criteriaIndex][i]], m_CriteriaVal[criteriaIndex][i], m_CriteriaOp[criteriaIndex][i]);
				if (i==0)
					retVal=val;
				else
				{
					switch (m_CriteriaANDOR[criteriaIndex][i])
					{
						case Operators.And:
							retVal=(retVal==false)?false:val;
							break;
						case Operators.AndNot:
							retVal=(retVal==true && val==false)?true:false;
							break;
						case Operators.Or:
							retVal=(retVal==true)?true:val;
							break;
					}
				}
			}
			
			return retVal;
		}

		/// <summary>
		/// Stops at the first criterion met, so the order of the criteria sets their priority;
		/// returns -1 when none match.
		/// </summary>
		public int TestCriteriaExclusive(Individual ind)
		{
			int i=0;
			int retVal=-1;

			while (i<m_CriteriaVal.Length && retVal<0)
			{
				if (TestCriteria(ind, i))
					retVal=i;
				else
					i++;
			}
			return retVal;
		}

		public int TestCriteriaExclusive(object[] varVals)
		{
			int i=0;
			int retVal=-1;

			while (i<m_CriteriaVal.Length && retVal<0)
			{
				if (TestCriteria(varVals, i))
					retVal=i;
				else
					i++;
			}
			return retVal;
		}

		/// <summary>
		/// Compares through Comparer.Default, so the two values must be of mutually comparable
		/// types, and null sorts below any value. An unknown operator yields false.
		/// </summary>
		private bool TestVal(object test, object crit, int op)
		{
			bool retVal=false;

			switch(op)
			{
				case Operators.Equal:
					retVal= m_Comp.Compare(test,crit)==0;
					break;
				case Operators.NotEqual:
					retVal= m_Comp.Compare(test,crit)!=0;
					break;
				case Operators.GreaterThan:
					retVal=m_Comp.Compare(test,crit)>0;
					break;
				case Operators.GreaterThanOrEqual:
					retVal=m_Comp.Compare(test,crit)>=0;
					break;
				case Operators.LessThan:
					retVal=m_Comp.Compare(test,crit)<0;
					break;
				case Operators.LessThanOrEqual:
					retVal=m_Comp.Compare(test,crit)<=0;
					break;
				default:
					retVal=false;
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Rebuilds the text in the token order BuildCriteria expects, so the result can be parsed
		/// again.
		/// </summary>
		public string GetCriteriaString(Population popRef, int index)
		{
			Operators ops=new Operators();
			string retVal;
			int i;

			retVal=popRef.GetAdditionalVarName(m_CriteriaVarIndex[index][0])+" "+ops.OpString(m_CriteriaOp[index][0])+" "+ValString(m_CriteriaVal[index][0]);
			for (i=1;i<m_CriteriaVal[index].Length;i++)
			{
				retVal=retVal+" "+ops.OpString(m_CriteriaANDOR[index][i])+" "+popRef.GetAdditionalVarName(m_CriteriaVarIndex[index][i])+" "+ops.OpString(m_CriteriaOp[index][i])+" "+ValString(m_CriteriaVal[index][i]);
			}
			return retVal;
		}

		// a value with a space is quoted, as BuildCriteria reads it
		private string ValString(object val)
		{
			string s=val.ToString();

			return (s.IndexOf(" ")<0)?s:"\""+s+"\"";
		}

		public void ToXML(XmlElement iclNode, XmlDocument doc, Population popRef)
		{		
			XmlElement e;
			int i;

			for (i=0;i<m_CriteriaVal.Length;i++)
			{
				e=doc.CreateElement("Criteria");
				e.InnerText=GetCriteriaString(popRef, i);
				iclNode.AppendChild(e);
			}
		}
	}
}
