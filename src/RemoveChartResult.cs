/// <summary>
/// remove chart result
/// </summary>
public class RemoveChartResult: ServiceResult
{
	
	public RemoveChartResult () : base()
	{
		
	}
	
	
	/// <summary>
	/// Hides the base method and only closes the bracket left open by the base.
	/// </summary>
	public new string toString() {
		return base.toString() + "]";
	}
}
