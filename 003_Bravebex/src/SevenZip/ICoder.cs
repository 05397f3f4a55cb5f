namespace SevenZip
{
	/// <summary>
	/// Sizes are long, so counts beyond int range pass through without overflow.
	/// </summary>
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	};

	public delegate void ProgressCallBack(float progress);
}
