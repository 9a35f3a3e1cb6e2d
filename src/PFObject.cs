using System;
using System.Runtime;
using System.Collections.Generic;

/// <summary>
/// A data shape for a cloud backend object: fixed metadata plus free-form string fields and
/// pointers to other objects.
/// </summary>
public class PFObject
{
	public string ObjectId;  // 10 character alphanumeric string that is generated on save
	public string ClassName; // Should remove the hascode of the class
	public DateTime UpdatedAt; // Stamp of the last updated
	public DateTime CreatedAt; // Stamp for the creation of this object
	public string Password; 

	public List<PFPointer> Pointers = new List<PFPointer>();  
	public Dictionary<string, string> Data = new Dictionary<string, string>();  
}
