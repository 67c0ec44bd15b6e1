/// <summary>
/// upload chart data result
/// </summary>
public class UploadChartDataResult: ServiceResult
{
	/// <summary>
	/// upload chart data result
	/// </summary>
	public UploadChartDataResult () : base()
	{

	}
	
	/// <summary>
	/// Hides the base method and only closes the bracket left open by the base.
	/// </summary>
	public new string toString() {
		return  base.toString() + "]";
	}
}
