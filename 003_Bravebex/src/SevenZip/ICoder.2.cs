using System.IO;

namespace SevenZip
{
	public interface ISetCoderProperties
	{
		/// <summary>
		/// The two arrays are parallel: each property id pairs with the value at the same index.
		/// </summary>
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
