/*
 * Groups credit names under localised category headings; params lets each entry list its names
 * inline, and TEAM is declared empty.
 */
using Paris.Engine.System.Localisation;

namespace Paris.Game.Data
{
    public class CreditsData
    {
        public struct CreditInfo
        {
            public LocID CategoryName;
            public string[] Names;

            public CreditInfo(LocID categoryName, params string[] names)
            {
                CategoryName = categoryName;
                Names = names;
            }
        }

        public static readonly CreditInfo[] TEAM = {};
    }
}
