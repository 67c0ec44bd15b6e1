/// <summary>
/// Upload area data result
/// </summary>
public class UploadAreaDataResult: ServiceResult
{
	/// <summary>
	/// Upload area data result
	/// </summary>
	public UploadAreaDataResult () : base()
	{
		
	}
	
	/// <summary>
	/// Hides the base method and only closes the bracket left open by the base.
	/// </summary>
	public  new string toString() {
		return base.toString() + "]";
	}
}
