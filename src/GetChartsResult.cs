/*
 * Response shapes for the paged chart list and for a single chart, which WebService fills from
 * server JSON through JsonUtility.
 */
using System;
using UnityEngine;

/// <summary>
/// 
/// all chart list
/// </summary>
public class GetChartsResult: ServiceResult
{
	/*分页数据中的jason数组 */
	public ChartInList[] data;
	
	/*后台代码自动填 */
	public int pageCount ;
	public int recordCount ;
	
	public GetChartsResult () : base()
	{

	}

	public  new string toString() {
		return base.toString() + ", dataLength=" + data.Length + "]";
	}
}

/// <summary>
/// JsonUtility fills nested class fields only when the class is marked Serializable.
/// </summary>
[Serializable]
public class ChartInList
{
	
	public string chartId;
	public string name;
	public string memo;
	public long updated;
	public long created;
	public string pictureUrl;
	
	public ChartInList () {

	}
}

[Serializable]
public class Chart
{
	
	public string chartId;
	public string name;
	public string memo;

	/// <summary>
	/// These fields carry Base64 LZMA text, which getChart expands into originalData and
	/// currentData.
	/// </summary>
	public string originalDataZip;
	public string originalData;
	public string currentDataZip;
	public string currentData;
	 
	public long updated;
	public long created;
	
	public Chart () {
		
	}
}
