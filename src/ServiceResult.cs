/// <summary>
/// service call result
/// </summary>
public class ServiceResult
{
	/// <summary>
	/// is succeed
	/// </summary>
	public bool succeed = false;
	/// <summary>
	/// error or success code
	/// </summary>
	public int code = -1;
	/// <summary>
	/// message
	/// </summary>
	public string msg = "网络异常|操作失败，请稍后再试";
	
	/// <summary>
	/// The field defaults describe a failed call. WebService returns a new instance unchanged when
	/// a request fails.
	/// </summary>
	public ServiceResult ()
	{

	}
	
	/// <summary>
	/// Leaves the bracket open so derived types can append fields before closing it.
	/// </summary>
	public string toString() {
		return "[succeed=" + succeed + ", code=" + code + ", msg=" + msg;
	}
}
