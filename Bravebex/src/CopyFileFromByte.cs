/*
 * Writes a byte array to a file in a target folder, creating the folder first, in chunks of at
 * most 1024 bytes. After that isEnd blocks any further run and the array reference is dropped.
 */
using System.IO;

public class CopyFileFromByte
{
	private string dPath;
	private string fileName;
	private byte[] bytes;
	private int currentIndex;
	private int currentWritLength;
	public bool isEnd;
	public string exception;
	private CopyFileFromByte()
	{
	}
	public static CopyFileFromByte create(byte[] array, string dp, string fn)
	{
		return new CopyFileFromByte
		{
			bytes = array,
			dPath = dp,
			fileName = fn
		};
	}
	public void Running()
	{
		if (this.isEnd)
		{
			return;
		}
		FileStream fileStream = null;
		if (!Directory.Exists(this.dPath))
		{
			Directory.CreateDirectory(this.dPath);
		}
		string text = this.dPath + "/" + this.fileName;
		fileStream = File.Create(text);
		while (this.currentIndex < this.bytes.Length)
		{
			// The last chunk is the remainder: for 2500 bytes the writes are 1024, 1024 and then
			// 452.
			this.currentWritLength = ((this.currentIndex + 1024 > this.bytes.Length) ? (this.bytes.Length - this.currentIndex) : 1024);
			fileStream.Write(this.bytes, this.currentIndex, this.currentWritLength);
			this.currentIndex += this.currentWritLength;
		}
		this.isEnd = true;
		this.bytes = null;
		if (fileStream != null)
		{
			fileStream.Close();
		}
	}
}
