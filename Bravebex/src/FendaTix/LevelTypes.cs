/*
 * Parallel level kinds; a default-initialized field reads as Normal (0).
 */
namespace FendaTix
{
    public enum KnightLevelType
    {
        Normal = 0,
        Star = 1,
    }

    public enum PetLevelType
    {
        Normal = 0,
        Star = 1,
    }
}
