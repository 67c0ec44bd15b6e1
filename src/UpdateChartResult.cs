/// <summary>
/// update chart result
/// </summary>
public class UpdateChartResult: ServiceResult
{
	/// <summary>
	/// update chart result
	/// </summary>
	public UpdateChartResult () : base()
	{

	}

	/// <summary>
	/// Hides the base method and only closes the bracket left open by the base.
	/// </summary>
	public new string toString() {
		return base.toString() + "]";
	}
}
