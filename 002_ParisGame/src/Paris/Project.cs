/*
 * Holds the project's internal name and its display title as constants.
 */
namespace Paris
{
    public sealed class Project
    {
        public const string ProjectName = "PanzerPaladin";
        public const string ProjectTitle = "Panzer Paladin";
    }
}
