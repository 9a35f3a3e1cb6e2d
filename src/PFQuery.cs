/*
 * Describes a query by class name, sort order, pointer and data filters, and a result cap that
 * starts at 10.
 */
using System.Collections.Generic;

public class PFQuery
{
	public string ClassName;
	public string Order;
	public List<PFPointer> WherePointers = new List<PFPointer>();  
	public Dictionary<string, string> WhereData = new Dictionary<string, string>();  
	public int Limit = 10;
}
