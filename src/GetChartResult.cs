/// <summary>
/// get chart result
/// </summary>
public class GetChartResult: ServiceResult
{
	public Chart data;
	
	public GetChartResult () : base()
	{
		
	}
	
	
	/// <summary>
	/// Declared with new, so it hides the base method. A call through a ServiceResult reference
	/// gets the base text, which has no closing bracket.
	/// </summary>
	public new string toString() {
		// Needs data to be set. The default result returned when the request fails leaves data
		// null.
		return base.toString() + ", chartId=" + data.chartId + "]";
	}
}
