/*
 * Coder contracts for reporting progress by input and output size, and for setting or writing
 * properties as ID-value pairs or raw bytes.
 */
using System;

namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(Int64 inSize, Int64 outSize);
	};

	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(System.IO.Stream outStream);
	}

	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, Object[] properties);
	}

	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}
}
