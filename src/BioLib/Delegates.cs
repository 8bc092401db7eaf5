/*
 * Four delegate types that map a long index, or a time step and an index, to an int.
 */
namespace BioLib
{
	public delegate int GetXPointer(long index);
	public delegate int GetXPointerHistory(long timeStep, long index);
	public delegate int GetYPointer(long index);
	public delegate int GetYPointerHistory(long timeStep, long index);
}
