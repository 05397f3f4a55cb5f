/*
 * Holds a source model id and a count as public fields.
 */
#define AUTOLOG

namespace FendaTix
{
	public class CompSource {
		public int SrcProtoID;
		public int SrcCount;

		public CompSource (int id, int cnt) {
			SrcProtoID = id;
			SrcCount = cnt;
		}
	}
}
