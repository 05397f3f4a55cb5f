/*
 * Concept passes its guid to SystemData together with QsType.Concept.
 */
namespace IxvaZo
{
    public class Concept : SystemData
    {
        public Concept(int guid)
            : base(guid, QsType.Concept)
        {
           
        }
    }
}
