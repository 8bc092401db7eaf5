/*
 * Holds one individual: a name, integer X and Y coordinates, a spatial index and an array of
 * additional variable values whose meaning and order the caller sets. An individual can be built
 * from plain values, an XML node or a split text line, can add or remove variables, and writes
 * itself back to XML. The value -1 marks an unset coordinate or spatial index.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace BioLib
{
	public class Individual
	{
		protected string m_Name;
		protected int m_X;
		protected int m_Y;
		protected long m_SpatialIndex;
		/// <summary>
		/// Null means the individual has no variables. Slot i matches entry i of the varList or
		/// varNames arrays passed to Initialize and ToXML.
		/// </summary>
		protected object[] m_AddlVars;

		public string GetName()
		{
			return m_Name;
		}

		public void SetName(string name)
		{
			m_Name=name;
		}

		public int GetX()
		{
			return m_X;
		}

		public void SetX(int xPos)
		{
			m_X=xPos;
		}

		public int GetY()
		{
			return m_Y;
		}

		public void SetY(int yPos)
		{
			m_Y=yPos;
		}

		public long GetSpatialIndex()
		{
			return m_SpatialIndex;
		}

		public void SetSpatialIndex(long SpatialIndex)
		{
			m_SpatialIndex=SpatialIndex;
		}

		public object GetAddlVar(int index)
		{
			return m_AddlVars[index];
		}

		public void SetAddlVar(int index, object val)
		{
			m_AddlVars[index]=val;
		}
		
		public Individual()
		{
			m_Name=string.Empty;
			m_X=-1;
			m_Y=-1;
			m_SpatialIndex=-1;
			m_AddlVars=null;
		}

		public Individual(string name)
		{
			m_Name=name;
			m_X=-1;
			m_Y=-1;
			m_SpatialIndex=-1;
			m_AddlVars=null;
		}

		public Individual(string name, int X, int Y, long SpatialIndex)
		{
			m_Name=name;
			m_X=X;
			m_Y=Y;
			m_SpatialIndex=SpatialIndex;
			m_AddlVars=null;
		}

		public Individual(string name, int X, int Y, long SpatialIndex, object[] addlVars)
		{
			m_Name=name;
			m_X=X;
			m_Y=Y;
			m_SpatialIndex=SpatialIndex;
			m_AddlVars=addlVars;
		}

		public Individual(XPathNavigator n)
		{
			Initialize(n);
		}

		public Individual(XPathNavigator n, string[] varList, DataTypes.DataTypesEnum[] typeList)
		{
			Initialize(n, varList, typeList);
		}

		public Individual(string[] dataLine, int colX, int colY, int colNames, int numVars)
		{
			
			Initialize(dataLine, colX, colY, colNames, numVars);
		}

		protected void Initialize(XPathNavigator n)
		{
			Initialize(n, null, null);
		}

		protected void Initialize(XPathNavigator n, string[] varList, DataTypes.DataTypesEnum[] typeList)
		{
			string s;
			XPathNodeIterator iter;
			int i;

			// GetAttribute returns an empty string when the attribute is missing, so an absent
			// Name falls back to Index, and then to an empty name.
			s=n.GetAttribute("Name","");
			if (s.Length>0)
				m_Name=s;
			else
			{
				s=n.GetAttribute("Index","");
				if (s.Length==0)
					m_Name="";
				else
					m_Name=s;
			}
			// Only the first X child is read. Empty text becomes -1, and non-numeric text throws
			// from Convert.ToInt32.
			iter=n.SelectChildren("X","");
			iter.MoveNext();
			if (iter.Current.Value.Length==0)
				m_X=-1;
			else
				m_X=Convert.ToInt32(iter.Current.Value);
			iter=n.SelectChildren("Y","");
			iter.MoveNext();
			if (iter.Current.Value.Length==0)
				m_Y=-1;
			else
				m_Y=Convert.ToInt32(iter.Current.Value);
			// The spatial index is reset to -1 here even when ToXML wrote one.
			m_SpatialIndex=-1;
			if (varList==null) // if the calling function doesn't care about variables or there are none
				m_AddlVars=null;
			else
			{
				m_AddlVars=new object[varList.Length];
				for (i=0;i<varList.Length;i++)
				{
					// Each varList entry is an XPath expression evaluated against this node, and
					// typeList must be at least as long as varList. Text that fails to convert
					// becomes false or 0; a missing node or a DateData type stores an empty
					// string.
					iter=n.Select(varList[i]);
					if (iter.MoveNext())
					{
						switch(typeList[i])
						{
							case DataTypes.DataTypesEnum.BooleanData:
								try
								{
									m_AddlVars[i]=Convert.ToBoolean(iter.Current.Value);
								}
								catch
								{
									m_AddlVars[i]=false;
								}
								break;
							case DataTypes.DataTypesEnum.DoubleData:
								try
								{
									m_AddlVars[i]=Convert.ToDouble(iter.Current.Value);
								}
								catch
								{
									m_AddlVars[i]=0;
								}
								break;
							case DataTypes.DataTypesEnum.LongData:
								try
								{
									m_AddlVars[i]=Convert.ToInt64(iter.Current.Value);
								}
								catch
								{
									m_AddlVars[i]=0;
								}
								break;
							case DataTypes.DataTypesEnum.StringData:
								m_AddlVars[i]=iter.Current.Value;
								break;
							default:
								m_AddlVars[i]=string.Empty;
								break;
						}
					}
					else
						m_AddlVars[i]=string.Empty;
				}
			}
		}

		protected void Initialize(string[] dataLine, int colX, int colY, int colNames, int numVars)
		{
			int i;
			int c;

			// Columns colX, colY and colNames supply the position and name, and every other column
			// fills the variable slots as strings, left to right. Example: ["a","3","4","x","y"]
			// with colNames 0, colX 1, colY 2 and numVars 2 gives name "a", position (3,4) and
			// variables ["x","y"]. If too few columns remain, trailing slots stay null.
			m_X=Convert.ToInt32(dataLine[colX]);
			m_Y=Convert.ToInt32(dataLine[colY]);
			m_Name=dataLine[colNames];
			m_SpatialIndex=-1;
			m_AddlVars=new object[numVars];
			for (i=0, c=0;i<dataLine.Length && c<numVars;i++)
			{
				if (i!=colX && i!=colY && i!=colNames)
					m_AddlVars[c++]=dataLine[i];
			}
		}

		public void SetAddlVarArray(int num)
		{
			int i;

			m_AddlVars=new object[num];
			for (i=0;i<num;i++)
				m_AddlVars[i]=string.Empty;
		}

		public void SetAddlVarArray(object[] addlVarArray)
		{
			m_AddlVars=addlVarArray;
		}

		/// <summary>
		/// Appends the value in a new last slot, so existing indices keep their meaning.
		/// </summary>
		public void AddAddlVar(object val)
		{
			if (m_AddlVars==null)
				m_AddlVars=new object[1];
			else
				m_AddlVars=Arrays.ResizeArrayObject(m_AddlVars, m_AddlVars.Length+1);
			m_AddlVars[m_AddlVars.Length-1]=val;
		}

		public void DeleteAddlVar(int index)
		{
			int i;
			int c;
			object[] tmp;

			// Removing the only remaining variable sets the array back to null, the same state as
			// an individual built without variables. Otherwise index must be inside the array, and
			// later entries move down one place.
			if (m_AddlVars.Length==1)
				m_AddlVars=null;
			else
			{
				tmp=new object[m_AddlVars.Length-1];
				for(i=0, c=0;i<m_AddlVars.Length;i++)
				{
					if (i!=index)
						tmp[c++]=m_AddlVars[i];
				}
				m_AddlVars=null;
				m_AddlVars=new object[tmp.Length];
				for (i=0;i<tmp.Length;i++)
					m_AddlVars[i]=tmp[i];
			}
		}

		/// <summary>
		/// Writes the Name attribute, the X and Y elements, SpatialIndex only on request, and then
		/// one element per variable named by varNames[i]. varNames must cover every variable and
		/// hold valid XML names. Null values are written as empty text.
		/// </summary>
		public virtual void ToXML(XmlElement iNode, XmlDocument doc, bool outputSpatialIndex, string[] varNames)
		{
			XmlAttribute temp;
			XmlElement e;
			int i;

			temp=doc.CreateAttribute("Name");
			temp.Value=m_Name;
			iNode.Attributes.Append(temp);
			e=doc.CreateElement("X");
			e.InnerText=m_X.ToString();
			iNode.AppendChild(e);
			e=doc.CreateElement("Y");
			e.InnerText=m_Y.ToString();
			iNode.AppendChild(e);
			if (outputSpatialIndex)
			{
				e=doc.CreateElement("SpatialIndex");
				e.InnerText=m_SpatialIndex.ToString();
				iNode.AppendChild(e);
			}

			if (m_AddlVars!=null)
			{
				for (i=0; i<m_AddlVars.Length;i++)
				{
					e=doc.CreateElement(varNames[i]);
					if (m_AddlVars[i]!=null)
						e.InnerText=m_AddlVars[i].ToString();
					else
						e.InnerText=string.Empty;
					iNode.AppendChild(e);
				}
			}
		}
	}
}
