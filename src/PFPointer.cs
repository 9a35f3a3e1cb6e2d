/// <summary>
/// A pointer from one cloud backend object to another: the class name and object id of the
/// object pointed at.
/// </summary>
public class PFPointer
{
	public string ClassName; // Class of the object pointed at
	public string ObjectId;  // ObjectId of the object pointed at
}
