/// <summary>
/// login result
/// </summary>
public class LoginResult: ServiceResult
{
	public string userId;
	
	public LoginResult () : base()
	{
		
	}
	
	
	/// <summary>
	/// Hides rather than overrides the base toString, and closes the bracket the base leaves open.
	/// </summary>
	public new string toString() {
		return base.toString() + ", userId=" + userId + "]";
	}
}
