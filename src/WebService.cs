using System;
using UnityEngine;
using System.Net;
using System.Text;
using System.Collections.Specialized;

using System.IO;
using SevenZip.Compression.LZMA;
using SevenZip;

/// <summary>
/// 
/// web service
/// 
/// </summary>
public class WebService {
	
	/// <summary>
	/// the web host
	/// </summary>
	public static string WEB_SERVICE_URL = "http://starchart.example:9091";
	/// <summary>
	/// the default web client timeout
	/// </summary>
	private static int DEFAULT_TIMEOUT = 5000; 
	/// <summary>
	/// the login timeout
	/// </summary>
	private static int LOGIN_TIMEOUT = 5000; 

	public WebService () {

	}
	
	/// <summary>
	/// remove a chart web service
	/// </summary>
	/// <param name="chartId">chart identifier</param>
	public static RemoveChartResult removeChart (string chartId) {
		//form
		NameValueCollection form = new NameValueCollection();
		form["chartId"] = chartId;
		// A null response means any transport, timeout or HTTP error. Callers then return a
		// default result with succeed false.
		string ret = doRequest("/chart/remove-chart", DEFAULT_TIMEOUT, form);
		//failed
		if(ret == null) {
			return new RemoveChartResult(); 
		}

		return JsonUtility.FromJson<RemoveChartResult>(ret);
	}

	/// <summary>
	/// get a chart web service
	/// </summary>
	/// <param name="chartId">chart identifier</param>
	public static GetChartResult getChart (string chartId) {
		//form
		NameValueCollection form = new NameValueCollection();
		form["chartId"] = chartId;
		string ret = doRequest("/chart/get-chart", DEFAULT_TIMEOUT, form);
		//failed
		if(ret == null) {
			return new GetChartResult(); 
		}
		
		// Only the two zip fields are decoded into the plain fields. Null or empty zip data is
		// copied as is.
		GetChartResult result = JsonUtility.FromJson<GetChartResult>(ret);
		result.data.originalData = unlzma(result.data.originalDataZip);
		result.data.currentData = unlzma(result.data.currentDataZip);

		return result;
	}

	/// <summary>
	/// upload chart data web service
	/// </summary>
	/// <param name="chartId">chart identifier</param>
	/// <param name="userId">user identifier</param>
	public static UploadChartDataResult uploadChart (string chartId, string userId, string name, string memo,string areaSum,string ladderCnt,string bedRoomCnt,string studyRoomCnt,string livingRoomCnt,string diningRoomCnt,string tolietCnt,string balconyCnt,string kitchenCnt,string gardenCnt,string specialAreaCnt, string originalData, string currentData, byte[] pictureData, string deviceAddr) {
		//form
		NameValueCollection form = new NameValueCollection();
		string pictureStr = string.Empty;

		//parameters
		form["chartId"] = chartId;
		form["userId"] = userId;
		form["name"] = name;
		form["memo"] = memo;
		form["areaSum"] = areaSum; 
		// drawType is "0" with a range finder and "1" without one.
		if(TheGlobalControl.HasRangeFinder) {
			form["drawType"] = "0";
		} else {
			form["drawType"] = "1";
		}
		form["ladderCnt"] = ladderCnt;
		form["bedRoomCnt"] =bedRoomCnt; 
		form["studyRoomCnt"] = studyRoomCnt;
		form["livingRoomCnt"] = livingRoomCnt;
		form["diningRoomCnt"] = diningRoomCnt;
		form["tolietCnt"] = tolietCnt;
		form["balconyCnt"] = balconyCnt;
		form["kitchenCnt"] = kitchenCnt;
		form["gardenCnt"] = gardenCnt;
		form["specialAreaCnt"] = specialAreaCnt;

		form["originalData"] = lzma(originalData);
		form["currentData"] = lzma(currentData);
		
		//pictureData
		if (pictureData != null) {
			// The picture is Base64-encoded first and then compressed. A null picture becomes an
			// empty string, and lzma leaves that empty.
			pictureStr = System.Convert.ToBase64String(pictureData);
		} else {
			pictureStr = string.Empty;
		}
		form["pictureData"] = lzma(pictureStr);
		
		form["deviceAddr"] = deviceAddr;

		string ret = doRequest("/chart/upload", DEFAULT_TIMEOUT, form);
		//failed
		if(ret == null) {
			return new UploadChartDataResult(); 
		}
		
		return JsonUtility.FromJson<UploadChartDataResult>(ret);
		
	}
	
	/// <summary>
	/// upload area data web service
	/// </summary>
	/// <param name="chartId">chart identifier</param>
	/// <param name="userId">user identifier</param>
	public static UploadAreaDataResult uploadArea (string chartId, 
		string areaId,
		string userId, 
		string areaSum,
		string label,
		string lengthTime,
		string lengthCount,
		string lengthData,
		string generatedCount,
		string areaData,
		string generateTime,
		string selectedAreaData,
		string deviceAddr,
		string deviceCPU,
		string deviceMem,
		string deviceMemUsage,
		string altitude,
		string longitude,
		string latitude,
		string horizontalPrecision,
		string verticalPrecision) {
		//form
		NameValueCollection form = new NameValueCollection();

		//parameters
		form["chartId"] = chartId;
		form["areaId"] = areaId;
		form["userId"] = userId;
		form["areaSum"] = areaSum;
		form["label"] = label;
		form["lengthTime"] = lengthTime;
		form["lengthCount"] = lengthCount;
		form["lengthData"] = lengthData;
		form["generatedCount"] = generatedCount;
		// Only areaData and selectedAreaData are compressed; all other fields are sent as given.
		form["areaData"] = lzma(areaData);
		form["generateTime"] = generateTime;
		form["selectedAreaData"] = lzma(selectedAreaData);

		form["deviceAddr"] = deviceAddr;
        form["deviceCPU"] = deviceCPU;
        form["deviceMem"] = deviceMem;
        form["deviceMemUsage"] = deviceMemUsage;
        
        form["altitude"] = altitude;
        form["longitude"] = longitude;
        form["latitude"] = latitude;
        form["horizontalPrecision"] = horizontalPrecision;
        form["verticalPrecision"] = verticalPrecision;

		if(TheGlobalControl.HasRangeFinder) {
			form["drawType"] = "0";
		} else {
			form["drawType"] = "1";
		}

		string ret = doRequest("/area/upload", DEFAULT_TIMEOUT, form);
		//failed
		if(ret == null) {
			return new UploadAreaDataResult(); 
		}
		
		return JsonUtility.FromJson<UploadAreaDataResult>(ret);
		
	}

	/// <summary>
	/// load chart list web service
	/// </summary>
	/// <param name="userId">user identifier</param>
	/// <param name="currentPage">current page</param>
	/// <param name="pageSize">page size</param>
	public static GetChartsResult getCharts (string userId, string currentPage, string pageSize) {
		//form
		NameValueCollection form = new NameValueCollection();
		//userId
		form["userId"] = userId;
		form["currentPage"] = currentPage;
		form["pageSize"] = pageSize;

		string ret = doRequest("/chart/get-charts", DEFAULT_TIMEOUT, form);
		//failed
		if(ret == null) {
			return new GetChartsResult(); 
		}
		
		return JsonUtility.FromJson<GetChartsResult>(ret);
		
	}

	/// <summary>
	/// login web service
	/// </summary>
	/// <param name="name">name</param>
	/// <param name="password">password</param>
	public static LoginResult login (string name, string password) {
		//form
		NameValueCollection form = new NameValueCollection();
		form["name"] = name;
		form["password"] = password;

		// Uses its own timeout constant, so login can be tuned apart from the other calls.
		string ret = doRequest("/login", LOGIN_TIMEOUT, form);
		//failed, create default
		if(ret == null) {
			return new LoginResult(); 
		}
		
		return JsonUtility.FromJson<LoginResult>(ret);
		
	}
	
	/// <summary>
	/// generic web service
	/// </summary>
	/// <param name="uri">the uri of web service method</param>
	/// <param name="timeout">the timeout milliseconds</param>
	/// <param name="form">arguments from client</param>
	/// <returns> the response string from server. </returns>
	private static string doRequest (string uri, int timeout, NameValueCollection form) {
		//client
		WebClientWithTimeout client = null;
		
		// Any exception, including an HTTP error status, becomes a null return. The client is
		// always disposed.
		try {
			//create client
			client = new WebClientWithTimeout(timeout);
			//submit
			byte[] data = client.UploadValues(WEB_SERVICE_URL + uri, form);
			//convert to utf8 string
			return Encoding.UTF8.GetString(data);
		} catch (Exception ex) {
			Debug.LogWarning("Request [uri=" + uri + ", timeout=" + timeout + "]failed: " + ex.ToString());
			//failed
			return null;
		} finally {
			if(client != null)
				client.Dispose();
		}
	}
	
	/// <summary>  
	/// web client timeouted, by default, timeout is 60 seconds  
	/// </summary>  
	public class WebClientWithTimeout : WebClient {  
		/// <summary>  
		/// the timeout in milliseconds.  
		/// </summary>
		private int _timeout;  
		
		/// <summary>
		/// 60000 ms (60 s) applies when no timeout is given.
		/// </summary>
		public WebClientWithTimeout() {
			//60 seconds
			this._timeout = 60000;  
		}
		public WebClientWithTimeout(int timeout) {
			this._timeout = timeout;  
		}
			
		// 超时时间(毫秒)  
		public int Timeout {  
			get {  
				return _timeout;  
			}  
			set {  
				_timeout = value;  
			}  
		}  
		//Override the GetWebRequest method to customise the request  
		protected override WebRequest GetWebRequest(Uri address) {  
			// Sets the timeout on every request the client creates, because WebClient has no
			// timeout of its own.
			WebRequest request = base.GetWebRequest(address);  
			request.Timeout = this._timeout;  
			return request;  
		}  
			
	}

	public static class SevenZipHelper
	{
		/// <summary>
		/// 1 &lt;&lt; 23 = 8,388,608 bytes (8 MiB). Static initializers run in textual order, so
		/// this field and eos must stay above properties, or properties would capture 0 and false.
		/// </summary>
		static int dictionary = 1 << 23;
		static bool eos = false;
		
		/// <summary>
		/// Each entry pairs by index with the value in properties, so the two arrays must stay in
		/// the same order.
		/// </summary>
		static CoderPropID[] propIDs = 
			{ 
				CoderPropID.DictionarySize,
				CoderPropID.PosStateBits,
				CoderPropID.LitContextBits,
				CoderPropID.LitPosBits,
				CoderPropID.Algorithm,
				CoderPropID.NumFastBytes,
				CoderPropID.MatchFinder,
				CoderPropID.EndMarker
			};
		
		// these are the default properties, keeping it simple for now:
		static object[] properties = 
			{
				(Int32)(dictionary),
				(Int32)(2),
				(Int32)(3),
				(Int32)(0),
				(Int32)(2),
				(Int32)(128),
				"bt4",
				eos
			};

		/// <summary>
		/// Output layout: 5 property bytes, then 8 bytes of little-endian input length, then the
		/// compressed data. For example, 300 input bytes give the length bytes 2C 01 00 00 00 00 00
		/// 00.
		/// </summary>
		public static byte[] Compress(byte[] inputBytes)
		{
            MemoryStream newInStream = new MemoryStream(inputBytes);
			MemoryStream newOutStream = new MemoryStream();
			
			
			SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
            encoder.SetCoderProperties(propIDs, properties);
			encoder.WriteCoderProperties(newOutStream);
			
			long fileSize = newInStream.Length;
			
			// With eos false no end marker is written, so this stored length is the only way the
			// decoder knows where to stop.
			for (int i = 0; i < 8; i++)
				newOutStream.WriteByte((Byte)(fileSize >> (8 * i)));
			encoder.Code(newInStream, newOutStream, -1, -1, null);
			
			return newOutStream.ToArray();
		}
		
		/// <summary>
		/// Reads the layout Compress writes. Input shorter than the 13 header bytes throws.
		/// </summary>
		public static byte[] Decompress(byte[] inputBytes)
		{
            MemoryStream newInStream = new MemoryStream(inputBytes);
			newInStream.Seek(0, 0);
			
            MemoryStream newOutStream = new MemoryStream();
			
			
			byte[] properties2 = new byte[5];
			if (newInStream.Read(properties2, 0, 5) != 5)
				throw (new Exception("input .lzma is too short"));
			
			SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
			
			
			long outSize = 0;
			for (int i = 0; i < 8; i++)
			{
				int v = newInStream.ReadByte();
				if (v < 0)
					throw (new Exception("Can't Read 1"));
				outSize |= ((long)(byte)v) << (8 * i);
			}
			
			decoder.SetDecoderProperties(properties2);
			
			// Everything after the 13-byte header is treated as compressed data.
			long compressedSize = newInStream.Length - newInStream.Position;
			decoder.Code(newInStream, newOutStream, compressedSize, outSize, null);
			
			byte[] b = newOutStream.ToArray();

			return b;
		}
	}
	
	/// <summary>  
	/// LZMA Compress 
	/// <param name="str">字符串</param>  
	/// </summary>  
	public static string lzma (string str) {
		//null or empty
		if ( str == null || string.Empty.Equals(str)) {
			return string.Empty;
		}

		//to be compressed
		byte[] inputBytes = Encoding.UTF8.GetBytes(str);

		// Result is Base64 so it can travel as a form field.
		byte[] outputBytes = SevenZipHelper.Compress(inputBytes);
		return System.Convert.ToBase64String(outputBytes);
	}
	
	/// <summary>  
	/// LZMA Uncompress
	/// <param name="compressedStr">字符串</param>  
	/// </summary>  
	public static string unlzma (string compressedStr) {
		//null or empty
		if ( compressedStr == null || string.Empty.Equals(compressedStr)) {
			return compressedStr;
		}

		//convert to bytes
		byte[] comedBytes = Convert.FromBase64String(compressedStr);
		
		//unzma
		byte[] uncomedBytes = SevenZipHelper.Decompress(comedBytes);
		return Encoding.UTF8.GetString(uncomedBytes);

	}
	
	
}
