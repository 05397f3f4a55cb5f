/*
 * Coder contracts for reporting input and output sizes as progress, setting properties from ID and
 * value arrays, and writing property bytes to a stream or reading them from an array.
 */
using System.IO;

namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	};

	public delegate void ProgressCallBack(float progress);

	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	};

	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(Stream outStream);
	}

	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}
}
